/*
 * Manages one named account on a device through its admin CGI endpoint, sending GET queries
 * through a device driver. HasAccountAsync reads the account list and uses a regex to check
 * whether the name appears in the admin group. SetAccountAsync then adds or updates the account
 * and checks the reply text. GeneratePassword produces the random 16-character password used for
 * that call.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;

namespace CameraAssistantExtension.PasswordManagement
{
    class AccountService : IAccountService
    {
        public string AccountName { get; set; }

        /// <summary>
        /// Endpoint path shared by the read and write queries; both go through SendGetCommandAsync
        /// with it.
        /// </summary>
        private string path = "/telvonex-cgi/admin/pwdgrp.cgi";

        public AccountService(string accountName)
        {
            this.AccountName = accountName;
        }

        public async Task<bool> HasAccountAsync(IDeviceDriver deviceDriver, string accountName)
        {
            string query = "action=get";
            string result = await deviceDriver.SendGetCommandAsync(path, query);

            // An empty reply can't be matched, so it becomes an AccountException rather than being
            // read as "no account".
            if (result.Equals(string.Empty))
            {
                throw new AccountException("Device replied with empty message");
            }

            // E.g. admin="live-stats,media,operator,admin,PTZ Administrator",live-view="live-stats,operator"
            string quote = "\\\"";
            string commaOrLetter = "[\\,\\w\\- ]*"; // This captures what could be there before and after the accountName
            // Matches admin="…name…" where the quoted list holds only commas, word characters,
            // hyphens and spaces around the name. For example,
            // admin="live-stats,operator,xprotect,admin" matches for xprotect.
            return Regex.IsMatch(result, "admin=" + quote + commaOrLetter + "(" + accountName + ")" + commaOrLetter + quote);
        }

        public string GeneratePassword()
        {
            byte[] randomNumber = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomNumber);
            }

            // Map each random byte to a printable ASCII character
            StringBuilder sb = new StringBuilder();
            foreach (byte b in randomNumber)
            {
                // b % 94 gives 0–93, so each character is in the range 32–125 (space through '}').
                // For example, byte 200 → 200 % 94 = 12 → char 44, a comma.
                sb.Append((char)(32 + (b % 94)));
            }
            return sb.ToString();
        }

        public Task<bool> TestAccountAsync(string accountName, string password)
        {
            throw new NotImplementedException();
        }

        public async Task SetAccountAsync(IDeviceDriver deviceDriver, AccountAction accountAction, string accountName, string password)
        {
            // The password is percent-encoded because generated passwords can contain '&', '=',
            // spaces and other characters that would break the query string.
            string query = "user=" + accountName + "&pwd=" + Uri.EscapeDataString(password);
            string expectedResult;

            // Specify certain if action should be new or reset-password
            switch (accountAction)
            {
                case AccountAction.Add:
                    // Add puts the account in the users group with the viewer, operator, admin and
                    // ptz subgroups and an empty comment.
                    query = "action=add&" + query + "&grp=users&sgrp=viewer:operator:admin:ptz&comment=";
                    expectedResult = "Created account " + accountName + ".";
                    break;
                case AccountAction.Reset:
                    query = "action=update&" + query;
                    expectedResult = "Modified account " + accountName + ".";
                    break;
                default:
                    throw new NotImplementedException();
            }

            string result = await deviceDriver.SendGetCommandAsync(path, query);
            // Success is judged only by the reply containing the expected text, e.g. "Created
            // account xprotect.". Any other reply raises AccountException carrying the reply.
            if (!result.Contains(expectedResult))
            {
                throw new AccountException("Device replied with an unexpected message: " + result);
            }
        }
    }
}
