/*
 * Base class for services that call the JSON backend. SendRequestAsync builds the URL from
 * GlobalSettings.Instance.BaseURL and passes the request to SendRequestInternalAsync, which
 * returns the raw body and the status code. SendRequestAsync then turns that body into a typed
 * result paired with a list of Message entries. Each outcome, success or failure, yields messages
 * that are traced through LogMessages. Server-supplied messages on envelope responses are also
 * published on the MvvmCross messenger. One HttpClient is shared by all requests of an instance.
 */
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Fenlerel.Common.DomainClasses.Interfaces.Mobile;
using Fenlerel.Mobile.v2.Models;
using Fenlerel.Mobile.v2.Services.Interfaces;

namespace Fenlerel.Mobile.v2.Services
{
	public abstract class BaseHttpService
	{
		/// <summary>
		/// Created once per instance and reused by every request; it is disposed only in the
		/// finalizer.
		/// </summary>
		private readonly HttpClient client;
		private readonly IMvxLog log;
		private readonly IMvxMessenger messenger;
		/// <summary>
		/// Resolved lazily on the first 401 response rather than in the constructor.
		/// </summary>
		private IAuthenticationService authenticationService;

		public BaseHttpService()
		{
			client = new HttpClient();

			log = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor<BaseHttpService>();
			messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
		}

		~BaseHttpService()
		{
			client.Dispose();
		}

		public HttpClientHandler GetInsecureHandler()
		{
			return new HttpClientHandler
			{
				ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
				{
					return (cert.Issuer.Equals("CN=localhost")) ? true : (errors == System.Net.Security.SslPolicyErrors.None);
				}
			};
		}

		/// <summary>
		/// Returns the deserialized result or default(T), together with messages describing the
		/// outcome. Parsing failures become error messages, but exceptions thrown while sending the
		/// request are not caught here.
		/// </summary>
		protected async Task<(T, List<Message>)> SendRequestAsync<T>(
			string endpoint,
			HttpMethod httpMethod = null,
			IDictionary<string, string> headers = null,
			object data = null
		)
		{
			var url = new Uri(new Uri(GlobalSettings.Instance.BaseURL), endpoint);

			var messages = new List<Message>();

			var (content, status) = await SendRequestInternalAsync<string>(url, httpMethod, headers, data);
			// Empty content covers both 401 and every other non-success status, because the
			// internal call returns no body for those.
			if (string.IsNullOrEmpty(content))
			{
				if (status == HttpStatusCode.Unauthorized)
				{
					if (authenticationService == null)
					{
						authenticationService = Mvx.IoCProvider.Resolve<IAuthenticationService>();
					}

					messages.Add(new Message
					{
						type = "E",
						text = "Unauthorized",
						display_method = "A"
					});

					// Only requests that carried credentials trigger a logout; an anonymous call
					// that gets 401 just reports the error.
					if (headers != null && headers.ContainsKey("Authorization"))
					{
						await authenticationService.LogOutAsync();
					}
				}
				else
				{
					messages.Add(new Message
					{
						type = "E",
						text = "No response from server.",
						display_method = "A"
					});
				}

				LogMessages(messages, url.ToString());
				return (default, messages);
			}

			try
			{
				// Envelope responses need a top-level response object with a Success flag; if it
				// is absent, the null token's ToString throws and the outer catch reports a
				// deserialize error.
				if (typeof(ITorvoraAPiResponse).IsAssignableFrom(typeof(T)))
				{
					var responseJObject = JsonConvert.DeserializeObject(content) as JObject;
					var responseJProperty = responseJObject["response"];

					var response = JsonConvert.DeserializeObject<BaseResponse>(responseJProperty.ToString());
					if (response != null)
					{
						if (response.Success == 1)
						{
							var success = JsonConvert.DeserializeObject<T>(content);
							if (success != null)
							{
								messages.Add(new Message
								{
									type = "I",
									text = "Operation was successful.",
									display_method = "A"
								});

								var messagesProperty = responseJProperty["messages"];
								if (messagesProperty != null)
								{
									try
									{
										// Server messages replace the default success message
										// rather than being appended to it.
										messages = JsonConvert.DeserializeObject<List<Message>>(messagesProperty.ToString());
										LogMessages(messages, url.ToString());
									}
									catch
									{
										log.Trace($"Could not find messages property on T ({url.ToString()})");
									}
								}

								if (messages != null && messages.Count > 0)
								{
									foreach (var message in messages)
									{
										var serverMessage = ServerMessage.CreateFromMessage(this, message);
										if (serverMessage != null)
										{
											messenger.Publish(serverMessage);
										}
									}
								}

								return (success, messages);
							}
						}
						else
						{
							// Without server messages, control falls through to the generic
							// interpretation error below, as it also does when T deserializes to
							// null on success.
							var error = JsonConvert.DeserializeObject<ERROR_Response>(content);
							if (error != null && error.response != null && error.response.messages != null && error.response.messages.Count > 0)
							{
								LogMessages(error.response.messages, url.ToString());

								foreach (var message in error.response.messages)
								{
									var serverMessage = ServerMessage.CreateFromMessage(this, message);
									if (serverMessage != null)
									{
										messenger.Publish(serverMessage);
									}
								}

								return (default, error.response.messages);
							}
						}
					}

					messages.Add(new Message
					{
						type = "E",
						text = "Could not interpret server response.",
						display_method = "A"
					});

					LogMessages(messages, url.ToString());
					return (default, messages);
				}
				else
				{
					var bareSuccess = JsonConvert.DeserializeObject<T>(content);

					// Bare results equal to default(T) count as failure. A body of false for
					// T=bool gives Operation failed, while 0 for T=int or null for a reference
					// type gives the interpretation error.
					if (object.Equals(bareSuccess, default(T)))
					{
						if (typeof(T) == typeof(bool))
						{
							messages.Add(new Message
							{
								type = "E",
								text = "Operation failed.",
								display_method = "A"
							});
						} 
						else
						{
							messages.Add(new Message
							{
								type = "E",
								text = "Could not interpret server response.",
								display_method = "A"
							});
						}
					}
					else
					{
						messages.Add(new Message
						{
							type = "I",
							text = "Operation was successful.",
							display_method = "A"
						});
					}
					
					LogMessages(messages, url.ToString());
					return (bareSuccess, messages);						
				}
			}
			catch
			{
				messages.Add(new Message
				{
					type = "E",
					text = "Could not deserialize server response.",
					display_method = "A"
				});

				LogMessages(messages, url.ToString());
				return (default, messages);
			}
		}

		protected void LogMessages(List<Message> messages, string notes)
		{
			foreach (var message in messages)
			{
				log.Trace($"{message.type}: {message.text} ({notes})");
			}
		}

		/// <summary>
		/// Called here with T=string, which the object cast at the end requires. Returns null
		/// content with the status for 401 and every other non-success code, so the caller only
		/// sees a body on success.
		/// </summary>
		private async Task<(T, HttpStatusCode)> SendRequestInternalAsync<T>(
			Uri url,
			HttpMethod httpMethod = null,
			IDictionary<string, string> headers = null,
			object requestData = null
		)
		{
			HttpMethod internalHttpMethod = httpMethod ?? HttpMethod.Get;

			var request = new HttpRequestMessage()
			{
				RequestUri = url,
				Method = internalHttpMethod
			};

			// A body is attached only for POST, PUT and DELETE; data passed with a GET is ignored.
			if (requestData != null && (internalHttpMethod == HttpMethod.Post || internalHttpMethod == HttpMethod.Put || internalHttpMethod == HttpMethod.Delete))
			{
				request.Content = new StringContent(
					JsonConvert.SerializeObject(requestData),
					Encoding.UTF8,
					"application/json"
				);
			}

			if (headers != null && headers.Count > 0)
			{
				foreach (var header in headers)
				{
					request.Headers.Add(header.Key, header.Value);
				}
			}

			HttpResponseMessage response = await client.SendAsync(request);

			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				return (default, response.StatusCode);
			}

			if (response.IsSuccessStatusCode)
			{
				string content = await response.Content.ReadAsStringAsync();

				return ((T)(object)content, response.StatusCode);
			}

			return (default, response.StatusCode);
		}
	}
}
