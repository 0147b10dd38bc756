/*
 * Pairs a candidate ListInfo with a triggering ListInfo. Because this is a struct, assigning it
 * copies the pair, so setting a property on a copy does not change the original.
 */
namespace ElriFen.PermissionBoost
{
    public struct UpdatedListData
    {
        private ListInfo candidateListInfo;
        private ListInfo triggingListInfo;

        public UpdatedListData(ListInfo candidateListInfo,ListInfo triggingListInfo)
        {
            this.candidateListInfo = candidateListInfo;
            this.triggingListInfo = triggingListInfo;
        }

        public ListInfo CandidateListInfo
        {
            get { return candidateListInfo; }
            set { candidateListInfo = value; }
        }

        public ListInfo TriggingListInfo
        {
            get { return triggingListInfo; }
            set { triggingListInfo = value; }
        }
    }
}
