/*
 * Defines which professional values are posted on save; each property becomes a form field named
 * in lower case, and ProfAcctId is not among them.
 */
namespace PelsaVan.ThirdPartyCertification
{
    internal interface IProfessionalParameters
    {
        string Address { get; }
        string Address2 { get; }
        string BusinessName { get; }
        string City { get; }
        string Email { get; }
        string FirstName { get; }
        string LastName { get; }
        string OeiRepCode { get; }
        int Profession { get; }
        long Telephone { get; }
        string State { get; }
        string Title { get; }
        string Zip { get; }
    }
}
