using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;
using System;
using System.Net;

namespace Telvonex.AudioManagerProDriver.DriverFramework.DriverCommands
{
	internal static class ResponseFactory
	{
		/// <summary>
		/// Maps API errors to HTTP-style statuses: TLS errors give BadGateway with certificate
		/// info, timeouts give GatewayTimeout, and server response errors give OK carrying the
		/// server's own status code.
		/// </summary>
		public static BaseResponseData CreateResponseFromException(Exception ex)
		{
			if(ex is AampApiException aampApiException)
			{
				if(aampApiException.ErrorType == AampApiErrorType.TlsError)
				{
					return new BaseResponseData(HttpStatusCode.BadGateway, null, aampApiException.CertificateInfo);
				}
				if(aampApiException.ErrorType == AampApiErrorType.NetworkTimeout)
				{
					return new BaseResponseData(HttpStatusCode.GatewayTimeout);
				}
				if(aampApiException.ErrorType == AampApiErrorType.ResponseError)
				{
					return new BaseResponseData(HttpStatusCode.OK, aampApiException.StatusCode);
				}
			}
			
			// Any other exception, including other API error types, gives InternalServerError.
			return new BaseResponseData(HttpStatusCode.InternalServerError);
		}
	}
}
