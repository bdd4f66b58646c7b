/*
 * Describes the certification client: reading verbiage and models, saving a professional and
 * submitting a customer. It is disposable, so callers release it when done.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelsaVan.ThirdPartyCertification
{
    public interface ITpcService : IDisposable
    {
        Task<string> GetFccVerbiageAsync();

        Task<IEnumerable<PelsaVanModel>> GetPelsaVanModelsAsync();

        Task<Professional> SaveProfessionalAsync(Professional professional);

        Task<int> SubmitForCertification(Customer customer, Professional certifyingProfessional);
    }
}
