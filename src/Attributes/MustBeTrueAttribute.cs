/*
 * Validation attribute that passes only when the bound value is the boolean true.
 */
using System.ComponentModel.DataAnnotations;

namespace belmerel.Attributes;

public class MustBeTrueAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        // The pattern fails for null, for false and for any non-bool value such as the string
        // "true".
        if (value is true)
        {
            return ValidationResult.Success;
        }

        return new ValidationResult("The field must be true.");
    }
}
