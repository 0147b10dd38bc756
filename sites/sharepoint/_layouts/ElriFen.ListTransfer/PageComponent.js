// List Transfer's ribbon page component: hands the ribbon's questions to the functions that ActionControl registers
// through SPRibbonScriptManager (SPBListTransfer_getGlobalCommands, _commandEnabled, _handleCommand), on pages
// where SharePoint's ribbon framework (CUI, SP.Ribbon.PageManager) is loaded.
(function () {
    function register() {
        if (!window.SP || !SP.Ribbon || !SP.Ribbon.PageManager || !window.SPBListTransfer_getGlobalCommands) return;
        var component = {
            getId: function () { return "SPBListTransferPageComponent"; },
            init: function () { },
            getFocusedCommands: function () { return []; },
            getGlobalCommands: function () { return SPBListTransfer_getGlobalCommands(); },
            isFocusable: function () { return false; },
            canHandleCommand: function (commandId) { return SPBListTransfer_commandEnabled(commandId, null, null); },
            handleCommand: function (commandId, properties, sequence) { return SPBListTransfer_handleCommand(commandId, properties, sequence); }
        };
        SP.Ribbon.PageManager.get_instance().addPageComponent(component);
    }
    if (window.ExecuteOrDelayUntilScriptLoaded) ExecuteOrDelayUntilScriptLoaded(register, "sp.ribbon.js");
    else if (window.addEventListener) window.addEventListener("load", register);
})();
