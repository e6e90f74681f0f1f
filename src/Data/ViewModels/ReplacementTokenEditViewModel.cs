/*
 * Form model for editing one token. Key and Value are required, and StoreId identifies the entry
 * being edited.
 */
using System.ComponentModel.DataAnnotations;

namespace Ralmevan.ReplacementTokens.Data.ViewModels
{
    public class ReplacementTokenEditViewModel
    {
        public int StoreId { get; set; }
        [Required]
        public string Key { get; set; }
        [Required]
        public string Value { get; set; }
    }


}
