// The filter panel's multiple-choice lists are plain multiple selects (ribbon_command.js); nothing more to set up.
