/*
 * Describes one grid column by name, field and width, each held as text.
 */
namespace ElriFen.EnterpriseSolution.SystemInterface.DataGridModule
{
    public struct DataGridStructure
    {
        public string name { get; set; }
        public string field { get; set; }
        public string width { get; set; }
    }
}
