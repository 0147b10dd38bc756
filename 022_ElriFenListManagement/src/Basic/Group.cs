/*
 * Holds one menu group read from configuration: its name, image, sort key and modules, which are
 * ordered by Sequence when the list is assigned.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElriFen.ListManagement.Basic
{
    /// <summary>
    ///组,一个Group相当于一个菜单组.
    /// </summary>
    public class Group
    {
        public Group(){}

        private List<Module> modules;

        /// <summary>
        /// 组件盒集合
        /// </summary>
        public List<Module> Modules
        {
            get { return modules; }
            // Sorting happens only on assignment, into a new list; modules added later through the
            // getter keep insertion order, and a null value throws.
            set
            {
                // Fix the order with Linq.
                modules = value.OrderBy(m => m.Sequence).ToList();
            }
        }

        /// <summary>
        /// 组名称
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// App老的图标，目前没啥用
        /// </summary>
        public string ImageSrc { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sequence { get; set; }
    }
}
