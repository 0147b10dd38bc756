using System;

namespace ElriFen.ColumnViewPermission.Controllers
{
    /// <summary>One row of a web's permission settings overview: a list and the state of its setting.</summary>
    public class ViewPermissionManageModel
    {
        public Guid ListId { get; set; }
        public string ListTitle { get; set; }
        public string ListUrl { get; set; }
        public bool Configured { get; set; }
        public bool Enabled { get; set; }
        public int PartCount { get; set; }
    }
}
