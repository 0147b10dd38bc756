/*
 * Pairs an Address string with a Name string as public fields.
 */
namespace ElriFen.Calendar.Model
{
    public class MailAddressItem
    {
        public string Address;
        public string Name;
    }
}
