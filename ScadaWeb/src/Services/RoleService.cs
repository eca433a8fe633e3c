/*
 * Reads roles from the static data context and maps requested role IDs to tuples of ID, name and
 * default page, keeping only enabled roles and falling back to role 2 when none match.
 */
using DataBaseStorage;
using Scada.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scada.Web.Services
{
    /// <summary>
    /// 角色查询服务
    /// </summary>
    public class RoleService
    {
        StaticDataContext _context;
        public RoleService(StaticDataContext context) { _context = context; }

        public IReadOnlyList<Role> Roles => _context.Role.AsReadOnly();

        public List<(int ID, string Name, string DefaultPage)> GetRoleList(params int[] roleIds)
        {
            var result = Roles.Where(x => roleIds.Contains(x.ID)).Where(x => x.Enabled).ToList();
            //如果配置错误导致角色列表为空，则使用默认的角色(ID为2)
            if (!result.Any())
            { 
                // This fallback role is added without checking its Enabled flag.
                result.Add(Roles.FirstOrDefault(x => x.ID == 2)!);

            }
            return result.Select(x => (x.ID, x.Name, x.DefaultPage)).ToList();
        }
    }
}
