// Stands in for SharePoint's SP.Ribbon.js: the page manager (SP.Ribbon.PageManager.get_instance()) that takes the page
// components a page registers (addPageComponent: getGlobalCommands, canHandleCommand, handleCommand), and the host's
// ribbon buttons (button[data-command] in the ribbon that SPRibbon renders): a button runs its CommandUIHandler's
// CommandAction (data-action) and is enabled as its EnabledScript (data-enabled) says, or else it runs the command of
// the page component that lists it and is enabled as that component's canHandleCommand says. The buttons' states are
// checked again when the page has loaded, when a component is added and after each change on the page (an item
// ticked).
(function () {
    if (window.SP && SP.Ribbon && SP.Ribbon.PageManager) return; // loaded already
    window.SP = window.SP || {};
    SP.Ribbon = SP.Ribbon || {};

    var components = [];
    function script(text) {
        return (0, eval)(text.replace(/^\s*javascript:/i, ""));
    }
    function componentFor(commandId) {
        for (var i = 0; i < components.length; i++) {
            var commands = components[i].getGlobalCommands() || [];
            if (commands.indexOf(commandId) >= 0) return components[i];
        }
        return null;
    }
    function enabled(button) {
        var commandId = button.getAttribute("data-command");
        if (button.hasAttribute("data-action"))
            return !button.hasAttribute("data-enabled") || !!script(button.getAttribute("data-enabled"));
        var component = componentFor(commandId);
        return !!component && !!component.canHandleCommand(commandId);
    }
    function buttons() {
        return document.querySelectorAll(".ms-cui-ribbon button[data-command]");
    }
    function refresh() {
        var all = buttons();
        for (var i = 0; i < all.length; i++) all[i].disabled = !enabled(all[i]);
    }

    var manager = {
        addPageComponent: function (component) {
            components.push(component);
            refresh();
        }
    };
    SP.Ribbon.PageManager = { get_instance: function () { return manager; } };

    document.addEventListener("click", function (event) {
        var button = event.target.closest ? event.target.closest(".ms-cui-ribbon button[data-command]") : null;
        if (!button || !enabled(button)) return;
        var commandId = button.getAttribute("data-command");
        if (button.hasAttribute("data-action")) script(button.getAttribute("data-action"));
        else componentFor(commandId).handleCommand(commandId, {}, 0);
        refresh();
    });
    document.addEventListener("change", refresh);
    window.addEventListener("load", refresh);

    if (window.NotifyScriptLoadedAndExecuteWaitingJobs) NotifyScriptLoadedAndExecuteWaitingJobs("sp.ribbon.js");
})();
