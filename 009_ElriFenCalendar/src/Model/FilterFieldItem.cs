/*
 * Holds a filter field's name, type, value and whether it applies to all-day events.
 */
namespace ElriFen.Calendar.Model
{
    public class FilterFieldItem
    {
        public string Name { get; set; }
        public FilterFieldType FieldType { get; set; }
        public object Value { get; set; }
        public bool IsAllDayEvent { get; set; }
    }
}
