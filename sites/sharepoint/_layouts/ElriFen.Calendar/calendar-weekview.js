/* Calendar Rollup (009): calendar-weekview.js, one of the web part's client scripts; its code is not in the first commit. The PDF export reads it by name. */
