/*
 * Shapes every API reply as a head, holding a code and a message, and a body. Success uses 200 and
 * Fail uses 400 by default. The ModelState constructor puts a map from each field to its messages
 * in the body.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace belmerel.DTOs.Response;

public class HeadDto
{
    public const int Status200OK = 200;
    public const int Status400BadRequest = 400;
    public const int Status422UnprocessableEntity = 422;

    /// <summary>
    /// ControllerExtensions.JsonResult makes this the HTTP status, so it has to be a valid status
    /// code.
    /// </summary>
    public int Code { get; set; }
    public string Message { get; set; } = string.Empty;
}

/// <summary>Every API answer: head carries the service's code and message, body the data.</summary>
public class ResultDto
{
    public HeadDto head { get; set; } = new();
    public object? body { get; set; }

    public ResultDto() { }

    public ResultDto(int code, string message, object? body = null)
    {
        head = new HeadDto { Code = code, Message = message };
        this.body = body;
    }

    /// <summary>An invalid request: the body lists each field's errors.</summary>
    public ResultDto(int code, ModelStateDictionary modelState)
        : this(code, "입력값을 확인해주세요.", modelState
            .Where(entry => entry.Value!.Errors.Count > 0)
            .ToDictionary(entry => entry.Key, entry => entry.Value!.Errors.Select(error => error.ErrorMessage).ToArray()))
    { }

    /// <summary>
    /// With no arguments, this gives code 200, message OK and a null body.
    /// </summary>
    public static ResultDto Success(object? body = null, string message = "OK") => new(HeadDto.Status200OK, message, body);

    /// <summary>
    /// Pass another code, such as 422, for other kinds of failure.
    /// </summary>
    public static ResultDto Fail(string message, int code = HeadDto.Status400BadRequest) => new(code, message);
}
