/*
 * Serializable pair of account records, one for development and one for production.
 */
using System;

namespace BranoTix.Models
{
    [Serializable]
    public class AccountInfo
    {
        public Account DevAccount { get; set; }
        public Account ProductionAccount { get; set; }
    }
}
