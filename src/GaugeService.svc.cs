/*
 * Implements the web contract by passing each uploaded GaugeConstant straight to
 * SoloServerRespositry.UploadConstant and returning its result.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Jalredex.PlusLoader.Service.Repositry;
using Jalredex.PlusLoader.Service.Helper;
namespace Jalredex.PlusLoader.Service
{
    public class GaugeService : IGaugeService
    {
        public bool AddGaugeConstant(GaugeConstant gaugeconstant)
        {

            return SoloServerRespositry.UploadConstant(gaugeconstant);
        }
    }
}
