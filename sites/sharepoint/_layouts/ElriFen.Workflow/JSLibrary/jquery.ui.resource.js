// Included by name on every workflow dialog page (ConfigPageHelper), after jQuery; nothing of the pages calls into it.
