// Stand-in for the network cameras and speakers of the site: the device's user accounts. The site's
// credentials of the hardware are its first administrator; pwdgrp.cgi lists, adds and changes accounts,
// and the server lets a request in when its credentials match an account. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Telvonex.Stubs.Camera
{
    public class CameraAccounts
    {
        private static readonly string[] Groups = { "admin", "operator", "viewer", "ptz" };
        private readonly object sync = new object();
        private readonly Dictionary<string, KeyValuePair<string, string[]>> accounts = new Dictionary<string, KeyValuePair<string, string[]>>();

        public CameraAccounts(string userName, string password)
        {
            accounts[userName] = new KeyValuePair<string, string[]>(password, Groups);
        }

        /// <summary>The account's password, or null when there is no such account.</summary>
        public string PasswordOf(string userName)
        {
            lock (sync)
            {
                return userName != null && accounts.TryGetValue(userName, out var account) ? account.Key : null;
            }
        }

        /// <summary>
        /// pwdgrp.cgi: action=get lists each group's members (admin="root,xprotect"); action=add
        /// (user, pwd, sgrp=viewer:operator:admin:ptz) creates an account; action=update (user, pwd)
        /// changes its password.
        /// </summary>
        public string PasswordGroups(IDictionary<string, string> query)
        {
            query.TryGetValue("action", out var action);
            query.TryGetValue("user", out var user);
            query.TryGetValue("pwd", out var pwd);
            lock (sync)
            {
                switch (action)
                {
                    case "get":
                        var text = new StringBuilder();
                        foreach (var group in Groups)
                        {
                            text.Append(group).Append("=\"").Append(string.Join(",", accounts.Where(a => a.Value.Value.Contains(group)).Select(a => a.Key))).Append("\"\n");
                        }
                        text.Append("digusers=\"").Append(string.Join(",", accounts.Keys)).Append("\"\n");
                        return text.ToString();
                    case "add":
                        if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd))
                        {
                            return "Error: user and pwd are required";
                        }
                        if (accounts.ContainsKey(user))
                        {
                            return "Error: account " + user + " already exists";
                        }
                        var groups = (query.TryGetValue("sgrp", out var sgrp) ? sgrp : "viewer").Split(':').Where(Groups.Contains).ToArray();
                        accounts[user] = new KeyValuePair<string, string[]>(pwd, groups);
                        return "Created account " + user + ".";
                    case "update":
                        if (user == null || !accounts.TryGetValue(user, out var account))
                        {
                            return "Error: no account " + user;
                        }
                        accounts[user] = new KeyValuePair<string, string[]>(pwd ?? account.Key, account.Value);
                        return "Modified account " + user + ".";
                    default:
                        return "Error: unknown action " + action;
                }
            }
        }
    }
}
