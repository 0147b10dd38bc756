/*
 * Declares a token shape of four read-write strings: internal name, type name, title and value.
 */
namespace ElriFen.Workflow.Controls.Data
{
    public interface IToken
    {
        string InternalName
        {
            get;
            set;
        }

        string TypeName
        {
            get;
            set;
        }

        string Title
        {
            get;
            set;
        }

        string Value
        {
            get;
            set;
        }
    }
}
