namespace ElriFen.Calendar
{
    /// <summary>The choices of the colour setting control's radio list.</summary>
    internal enum TypeRadioOption
    {
        DefaultColor = 0,
        CustomColor = 1
    }
}
