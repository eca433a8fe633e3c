using Scada.Data.Entities;
using Scada.Data.Tables;
using Scada.Extension;

namespace DataBaseStorage;

/// <summary>
/// Holds the roles and users read from the static data embedded in the common library.
/// </summary>
public class StaticDataContext
{
    public StaticDataContext()
    {
        BaseTable<Role> roleTable = new("Role", "Roles");
        BaseTable<User> userTable = new("User", "Users");
        StaticDataExt.TryLoadTableWithStaticData(roleTable);
        StaticDataExt.TryLoadTableWithStaticData(userTable);
        Role = roleTable.Items;
        User = userTable.Items;
    }

    /// <summary>
    /// Gets the roles.
    /// </summary>
    public List<Role> Role { get; }

    /// <summary>
    /// Gets the users.
    /// </summary>
    public List<User> User { get; }
}
