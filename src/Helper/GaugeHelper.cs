/*
 * Offers the same upload as a static call, forwarding the GaugeConstant to
 * SoloServerRespositry.UploadConstant unchanged.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Jalredex.PlusLoader.Service.Helper
{
    public static class GaugeHelper
    {
        public static bool UploadConstantHelper(Repositry.GaugeConstant gaugeConstant)
        {
            return Repositry.SoloServerRespositry.UploadConstant(gaugeConstant);
        }
    }
}
