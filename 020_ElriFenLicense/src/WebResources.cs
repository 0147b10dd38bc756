using System.Web.UI;

// The images, style and script that 020's controls ask for by name (files in WebResources/, built in under their
// file names).
[assembly: WebResource("ElriFen.License.Css.LicenseControl.css", "text/css")]
[assembly: WebResource("ElriFen.License.Images.bgximg.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.button_head.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.button_head_hover.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.button_repeat.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.button_repeat_hover.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.button_tail.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.button_tail_hover.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.failed.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.generate_head.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.generate_head_hover.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.generate_repeat.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.generate_repeat_hover.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.generate_tail.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.generate_tail_hover.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.success.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.warning1.png", "image/png")]
[assembly: WebResource("ElriFen.License.Images.warning2.gif", "image/gif")]
[assembly: WebResource("ElriFen.License.JS.ImageContainer.js", "text/javascript")]
