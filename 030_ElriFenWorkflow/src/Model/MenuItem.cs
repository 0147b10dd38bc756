/*
 * A serializable menu entry holding a title, an image and an action string.
 */
using System;

namespace ElriFen.Workflow.Model
{
    [Serializable]
    public class MenuItem
    {
        public string title { get; set; }
        public string img { get; set; }
        public string action { get; set; }
    }
}
