/*
 * Declares the single web operation through which a client uploads a gauge's constants.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Jalredex.PlusLoader.Service
{
    [ServiceContract]
    public interface IGaugeService
    {
        /// <summary>
        /// A POST to UploadConstant/ carries one GaugeConstant as a bare JSON body, with no wrapper
        /// object, and gets a bare JSON boolean back.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, UriTemplate = "UploadConstant/")]
        [OperationContract()]
        bool AddGaugeConstant(Jalredex.PlusLoader.Service.Repositry.GaugeConstant jsonmodel);
    }
}
