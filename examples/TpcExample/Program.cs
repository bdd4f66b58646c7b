/*
 * Reads the "tpc" settings from App.config, then runs one certification: it prints the FCC
 * statement and the model list, saves a fixed professional, and submits the command-line customer
 * with that saved professional. Each async call is blocked on with .Result, so a failure arrives
 * wrapped in an AggregateException.
 */
using System;
using System.Configuration;
using PelsaVan.ThirdPartyCertification;

namespace TpcExample
{
    /// <summary>Certifies the customer given on the command line (first and last name) through the TPC service that App.config names.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: TpcExample.exe FIRST-NAME LAST-NAME");
                return 2;
            }

            // The using block disposes the service on every return path below, including the error
            // exit.
            using (var service = new TpcService((TpcConfiguration)ConfigurationManager.GetSection("tpc")))
            {
                try
                {
                    Console.WriteLine("FCC statement: " + service.GetFccVerbiageAsync().Result);
                    foreach (var model in service.GetPelsaVanModelsAsync().Result)
                    {
                        Console.WriteLine($"Model {model.ModelId}: {model.ModelName} - {model.Description}");
                    }

                    var professional = service.SaveProfessionalAsync(new Professional { FirstName = "Kim", LastName = "Ng", Title = "AuD", BusinessName = "Salem Hearing", Profession = Profession.Audiologist, Telephone = 5035550100 }).Result;
                    Console.WriteLine("Professional profacctid: " + professional.ProfAcctId);

                    // ModelId is fixed at 1 and is not taken from the models listed above.
                    var customer = new Customer { FirstName = args[0], LastName = args[1], Chs = Service.TelephoneService, PelsaVanModel = new PelsaVanModel { ModelId = 1 } };
                    // The professional passed here is the one the service returned at save, not
                    // the object built locally.
                    Console.WriteLine("Confirmation number: " + service.SubmitForCertification(customer, professional).Result);
                    return 0;
                }
                catch (AggregateException exception) when (exception.InnerException is TpcException)
                {
                    Console.WriteLine("TPC error: " + exception.InnerException.Message);
                    return 1;
                }
            }
        }
    }
}
