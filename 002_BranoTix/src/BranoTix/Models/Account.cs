/*
 * Serializable account record with a key, optional renewal date, inactive flag and a preset local
 * password text.
 */
using System;

namespace BranoTix.Models
{
    [Serializable]
    public class Account
    {
        public string Key { get; set; }
        public DateTime? RenewalDate { get; set; }
        public bool Inactive { get; set; }
        public string LocalPassword { get; set; } = "Enter Password";
    }
}
