/*
 * Selects member lookups: the base ResolvePrincipal sends FormPrincipalType.Member, and
 * PrincipalUtility uses this class to ensure and add forms users.
 */
namespace ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule
{
    public class FBAUserRepository : FBAPrincipalRepository
    {
        public FBAUserRepository(string endpointAddress)
            : base(endpointAddress)
        {
        }

        protected override FormPrincipalType GetFormPrincipalType()
        {
            return FormPrincipalType.Member;
        }
    }
}
