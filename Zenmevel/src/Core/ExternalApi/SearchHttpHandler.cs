/*
 * Turns one HTTP request into a JSON API response. The request is checked in order for
 * cross-origin access or a refused method, then exact path, allowed method and JSON content type,
 * before the body is parsed and handed to SearchHandler. Each failure, thrown exceptions included,
 * becomes an error envelope whose HTTP status is derived from the error code.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Zenmevel.Core.ExternalApi;

internal class SearchHttpHandler
{
	private readonly SearchHandler searchHandler;

	public SearchHttpHandler(SearchHandler searchHandler)
	{
		this.searchHandler = searchHandler;
	}

	public async Task<HttpApiResult> HandleSearchAsync(HttpRequest request, CancellationToken cancellationToken)
	{
		try
		{
			// This check runs before the path check, so a cross-origin request gets FORBIDDEN even
			// for an unknown path.
			if (request.IsCrossOrigin() || string.Equals(request.Method, StringResources.GetString(59612), StringComparison.OrdinalIgnoreCase))
			{
				return CreateError(HttpApiErrorCode.FORBIDDEN, StringResources.GetString(59586));
			}
			// Ordinal comparison makes the path case-sensitive, while methods are compared
			// ignoring case.
			if (!string.Equals(request.Path, StringResources.GetString(59405), StringComparison.Ordinal))
			{
				return CreateError(HttpApiErrorCode.RESOURCE_NOT_FOUND, StringResources.GetString(59518));
			}
			if (!string.Equals(request.Method, StringResources.GetString(59473), StringComparison.OrdinalIgnoreCase))
			{
				return CreateError(HttpApiErrorCode.METHOD_NOT_ALLOWED, StringResources.GetString(59902));
			}
			if (!request.IsJsonContent())
			{
				return CreateError(HttpApiErrorCode.UNSUPPORTED_MEDIA_TYPE, StringResources.GetString(62755));
			}
			HttpSearchRequest searchRequest;
			try
			{
				// Only JsonException maps to a validation error; invalid UTF-8 bytes are replaced
				// rather than rejected by the decoder.
				searchRequest = JsonConvert.DeserializeObject<HttpSearchRequest>(Encoding.UTF8.GetString(request.Body));
			}
			catch (JsonException)
			{
				return CreateError(HttpApiErrorCode.REQUEST_VALIDATION_FAILED, StringResources.GetString(62838));
			}
			HttpSearchResponseData data = await searchHandler.SearchAsync(searchRequest, cancellationToken);
			return CreateResponse(200, HttpApiResponse<HttpSearchResponseData>.Success(data, null));
		}
		catch (HttpApiException ex)
		{
			// Errors thrown on purpose by the search path keep their own code and message.
			return CreateError(ex.ErrorCode, ex.Message);
		}
		catch (OperationCanceledException)
		{
			// This catch precedes the general one, so cancellation reports a timeout instead of an
			// internal error.
			return CreateError(HttpApiErrorCode.REQUEST_TIMEOUT, StringResources.GetString(62801));
		}
		catch (Exception)
		{
			return CreateError(HttpApiErrorCode.INTERNAL_ERROR, StringResources.GetString(62790));
		}
	}

	internal static HttpApiResult CreateError(HttpApiErrorCode code, string message)
	{
		return CreateResponse<object>(HttpApiErrorCodeExtensions.ToHttpStatusCode(code), HttpApiResponse<object>.Fail(code, message, null));
	}

	private static HttpApiResult CreateResponse<T>(int statusCode, HttpApiResponse<T> response)
	{
		return new HttpApiResult(statusCode, JsonConvert.SerializeObject(response));
	}
}
