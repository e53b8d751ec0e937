/*
 * Request bodies of the account API. Program turns an invalid model state into a 422 ResultDto
 * that lists each field's errors. The reset and change DTOs carry no attributes, so their null
 * checks fall to the code that reads them.
 */
using System.ComponentModel.DataAnnotations;
using belmerel.Attributes;

namespace belmerel.DTOs.Request;

public class LoginDto
{
    [Required, EmailAddress]
    public string Email { get; set; } = null!;

    [Required]
    public string Password { get; set; } = null!;
}

public class RegisterDto
{
    [Required, EmailAddress, StringLength(60)]
    public string Email { get; set; } = null!;

    [Required, StringLength(20)]
    public string Nickname { get; set; } = null!;

    /// <summary>
    /// The password must be 6 to 100 characters long.
    /// </summary>
    [Required, StringLength(100, MinimumLength = 6)]
    public string Password { get; set; } = null!;

    /// <summary>Agreement to the terms.</summary>
    [MustBeTrue]
    public bool Agree { get; set; }
}

public class VerificationNumberDto
{
    /// <summary>
    /// Required on a non-nullable int does not catch a missing field, because a missing value binds
    /// as 0.
    /// </summary>
    [Required]
    public int UserId { get; set; }

    [Required, StringLength(10)]
    public string Code { get; set; } = null!;
}

public class ResendVerifyNumberDto
{
    /// <summary>
    /// A missing UserId also binds as 0 here.
    /// </summary>
    [Required]
    public int UserId { get; set; }
}

/// <summary>Token is what the reset mail's link carries.</summary>
public class ResetPasswordDto
{
    /// <summary>
    /// Either value may be null, since nothing validates it.
    /// </summary>
    public string? Token { get; set; }
    public string? Password { get; set; }
}

public class ChangeNicknameDto
{
    public string? nickname { get; set; }
}

public class ChangeEmailDto
{
    public string? email { get; set; }
    public string? password { get; set; }
}

public class ChangePasswordDto
{
    public string? currentPassword { get; set; }
    public string? newPassword { get; set; }
}
