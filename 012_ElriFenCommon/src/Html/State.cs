namespace ElriFen.Common.Html
{
    internal enum State
    {
        /// <summary>
        /// Initial is the first member, so a default State value is Initial.
        /// </summary>
        Initial,

        Markup,

        EndTag,

        Attr,

        AttrValue,

        Text,

        //HTML may brake ultra-close tags, for example a tag inside an attribute value.
        PartialTag,

        AutoClose,
        CData,
        //This state is used, when no '>' is found after '<' and Text should be returned anyway
        PartialText,

        Eof
    }

}
