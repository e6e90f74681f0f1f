/*
 * Token model with an integer Id, a required key of up to 150 characters, and a value.
 */
using System.ComponentModel.DataAnnotations;

namespace Ralmevan.ReplacementTokens.Data.Models;

public class ReplacementToken
{
    public int Id { get; set; }

    [Required]
    [StringLength(150)]
    public string TokenKey { get; set; }

    public string ReplacementValue { get; set; }
}
