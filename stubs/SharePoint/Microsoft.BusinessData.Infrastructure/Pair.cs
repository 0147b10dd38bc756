// Stand-in for Microsoft.BusinessData.Infrastructure.Pair, which no registry serves.
namespace Microsoft.BusinessData.Infrastructure
{
    public partial class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            this.First = first;
            this.Second = second;
        }

        public TFirst First { get; }

        public TSecond Second { get; }
    }
}
