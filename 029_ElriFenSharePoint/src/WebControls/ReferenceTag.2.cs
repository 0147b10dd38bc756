namespace ElriFen.SharePoint.WebControls
{
}
