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
		/// info, no connection gives GatewayTimeout, and server error statuses give OK carrying the
		/// server's own status code.
		/// </summary>
		public static BaseResponseData CreateResponseFromException(Exception ex)
		{
			if(ex is AampApiException aampApiException)
			{
				if(aampApiException.ErrorType == AampApiErrorType.Certificate)
				{
					return new BaseResponseData(HttpStatusCode.BadGateway, null, aampApiException.CertificateInfo);
				}
				if(aampApiException.ErrorType == AampApiErrorType.NoConnection)
				{
					return new BaseResponseData(HttpStatusCode.GatewayTimeout);
				}
				if(aampApiException.ErrorType == AampApiErrorType.HttpErrorStatus)
				{
					return new BaseResponseData(HttpStatusCode.OK, aampApiException.StatusCode);
				}
			}
			
			// Any other exception, including other API error types, gives InternalServerError.
			return new BaseResponseData(HttpStatusCode.InternalServerError);
		}
	}
}
