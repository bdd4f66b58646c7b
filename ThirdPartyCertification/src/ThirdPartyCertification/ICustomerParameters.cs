/*
 * Defines which customer values are posted: TpcService reads each property here by reflection,
 * uses its lowercased name as the form key and skips nulls.
 */
namespace PelsaVan.ThirdPartyCertification
{
    internal interface ICustomerParameters
    {
        string Address { get; }
        string Address2 { get; }
        int? Chs { get; }
        string City { get; }
        string Email { get; }
        string FirstName { get; }
        string LastName { get; }
        string ModelTypes { get; }
        string Notes { get; }
        int ProfAcctId { get; }
        string State { get; }
        long Telephone { get; }
        string Zip { get; }
    }
}
