/*
 * Selects role lookups: the base repository's ResolvePrincipal sends FormPrincipalType.Role, and
 * every other call is inherited unchanged.
 */
namespace ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule
{
    public class FBARoleRepository : FBAPrincipalRepository
    {
        public FBARoleRepository(string endpointAddress)
            : base(endpointAddress)
        {
        }

        protected override FormPrincipalType GetFormPrincipalType()
        {
            return FormPrincipalType.Role;
        }
    }
}
