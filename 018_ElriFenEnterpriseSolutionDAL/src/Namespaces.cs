// Namespaces that 027 imports from the data layer and in which no type of the first commit lives.
namespace ElriFen.EnterpriseSolution.DAL.Policies
{
}

namespace ElriFen.EnterpriseSolution.DAL.Entities.PolicyModule
{
}
