/*
 * Sends HTTP requests through UnityWebRequest without blocking and reports the outcome through
 * callbacks. HTTPJsonPostCall and HTTPGetCall only build the request, and both hand it to
 * SendHttpCall. SendHttpCall starts the request and, when Unity reports completion, passes the
 * response body to onSuccess or the error text to onError.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Landfall.API
{
	public class LandfallAPICertHandler : CertificateHandler
	{
		protected override bool ValidateCertificate(byte[] certificateData)
		{
			return true;
		}
	}

	public static class LandfallAPISend
	{
		public static void HTTPJsonPostCall( string fullUrl, string jsonBody, Action<string> onSuccess, Action<string> onError)
        {

			var request = new UnityWebRequest(fullUrl, "POST");

			// The JSON string is sent as UTF-8 bytes. The content type is set on both the upload
			// handler and the request header.
			var uplData = new UploadHandlerRaw(EncodeIntoBytes(jsonBody));
			uplData.contentType = "application/json";
			request.uploadHandler = uplData;


			request.SetRequestHeader("Content-Type", "application/json");
			// A buffer download handler is what lets downloadHandler.text hold the response body
			// for the success callback. UnityWebRequest.Get attaches one by itself, so HTTPGetCall
			// needs no such line.
			request.downloadHandler = new DownloadHandlerBuffer();

			SendHttpCall(request, onSuccess, onError);
		}

		public static void HTTPGetCall(string fullUrl, Action<string> onSuccess, Action<string> onError)
		{
			var request = UnityWebRequest.Get(fullUrl);

			SendHttpCall(request, onSuccess, onError);
		}

		static void SendHttpCall(UnityWebRequest request, Action<string> onSuccess, Action<string> onError)
		{
			UnityWebRequestAsyncOperation requestOperation = request.SendWebRequest();

			// The handler runs once, when the request finishes. Result values not listed in the
			// switch call neither callback. Each listed error is logged with the URL, and then
			// onError receives Unity's error message rather than the response body.
			requestOperation.completed += asyncOperation =>
			{
				UnityWebRequest.Result result = requestOperation.webRequest.result;
				switch (result)
				{
					case UnityWebRequest.Result.Success:
						onSuccess?.Invoke(requestOperation.webRequest.downloadHandler.text);
						break;
					case UnityWebRequest.Result.ConnectionError:
					case UnityWebRequest.Result.ProtocolError:
					case UnityWebRequest.Result.DataProcessingError:
						LandLog.LogError($"Failed to send HTTP call to: {request.url} {Environment.NewLine}{requestOperation.webRequest.error}");
						onError?.Invoke(requestOperation.webRequest.error);
						break;
				}
			};
		}

		static byte[] EncodeIntoBytes(string str)
		{
			return Encoding.UTF8.GetBytes(str);
		}
	}
}
