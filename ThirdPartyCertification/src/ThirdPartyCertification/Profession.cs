/*
 * Codes for the professional's role; Professional posts the integer value as the profession field.
 */
namespace PelsaVan.ThirdPartyCertification
{
    public enum Profession
    {
        Undefined = 0,
        Physician = 1,
        Audiologist = 2,
        HearingHealthProfessional = 3,
        NursePractitioner = 7,
        PhysiciansAssistant = 8,
    }
}
