/*
 * Members start at 1; ClaimHelper casts the claim's number straight to this type.
 */
namespace Domain.Enums
{
    public enum EnvironmentEnum
    {
        Producao = 1,
        Desenvolvimento = 2
    }
}
