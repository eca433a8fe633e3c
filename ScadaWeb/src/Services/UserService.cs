/*
 * Looks up users from the static data context: FindByName returns the first user whose Name equals
 * the given string by ordinal, case-sensitive comparison, or null when none matches.
 */
using DataBaseStorage;
using Scada.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scada.Web.Services
{
    /// <summary>
    /// 用户查询服务
    /// </summary>
    public class UserService
    {
        StaticDataContext _context;
        public UserService(StaticDataContext context) { _context = context; }

        public IReadOnlyList<User> Users => _context.User.AsReadOnly();

        public User? FindByName(string username)
        {
            return Users.FirstOrDefault(s => string.Equals(s.Name, username));
        }
    }
}
