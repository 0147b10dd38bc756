/* Calendar Rollup (009): elrifen.js, loaded after jQuery by the web part and its print page: the name spbCR, by which
   the product's scripts call jQuery. */
window.spbCR = window.spbCR || window.jQuery;
