/*
 * Extension helpers for API controllers. They turn a ResultDto into a JSON reply whose HTTP status
 * is the head code, read the client's address, and build failure or success results.
 */
using belmerel.DTOs.Response;
using Microsoft.AspNetCore.Mvc;

namespace belmerel;

public static class ControllerExtensions
{
    /// <summary>The result as JSON, with the service's code as the HTTP status.</summary>
    public static JsonResult JsonResult(this ControllerBase controller, ResultDto result) =>
        new(result) { StatusCode = result.head.Code };

    public static string RequestIp(this ControllerBase controller) => Networks.GetRealIpAddress(controller.HttpContext);

    /// <summary>
    /// The response is not touched; only the message reaches the result, which gets code 400.
    /// </summary>
    public static ResultDto Error(this HttpResponse response, string message) => ResultDto.Fail(message);

    public static ResultDto Success(this HttpResponse response, string message) => ResultDto.Success(message: message);
}
