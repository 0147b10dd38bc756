// Image buttons (ImageContainer, GenerateImageContainer): head, repeat and tail backgrounds, swapped on hover.
var SPB = window.SPB || {};
SPB.createImageContainer = function () {
    var images = null;
    function set(container, head, repeat, tail) {
        var parts = container.children;
        if (parts.length < 3) return;
        // The images are the web resources' URLs, as init gets them.
        parts[0].style.backgroundImage = 'url(' + head + ')';
        parts[1].style.backgroundImage = 'url(' + repeat + ')';
        parts[2].style.backgroundImage = 'url(' + tail + ')';
    }
    return {
        init: function (settings) { images = settings; },
        doMouseOver: function (container) { if (images) set(container, images.headHover, images.repeatHover, images.tailHover); },
        doMouseOut: function (container) { if (images) set(container, images.head, images.repeat, images.tail); }
    };
};
SPB.ImageContainer = SPB.ImageContainer || SPB.createImageContainer();
SPB.GenerateImageContainer = SPB.GenerateImageContainer || SPB.createImageContainer();
window.SPB = SPB;
