using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Common.Tools.HashCalculators
{
    /// <summary>
    /// A hash that stands for this machine, so the activation server can tell one PC from another.
    /// </summary>
    public class SoftwareHashCalculator
    {
        /// <summary>
        /// SHA-256 of the machine name, as upper-case hex.
        /// </summary>
        public string Calculate()
        {
            using (var sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)).Select(b => b.ToString("X2")));
            }
        }
    }
}
