// A namespace of the directory library that 027 imports and in which no type of the first commit lives.
namespace ElriFen.ActiveDirectory.ServiceUtility
{
}
