using DataBaseStorage;
using DataBaseStorage.Entity;
using FreeSql.DataAnnotations;

namespace Jwt.Core.Entities
{
    public class JwtDb(JwtDBConfig config) : DatabaseClient<JwtDBConfig>(config)
    {
    }

    public class JwtDBConfig : DatabaseConfig
    {
        public override FreeSql.DataType DbType => FreeSql.DataType.Sqlite;

        /// <summary>
        /// The folder of the database under the application base directory.
        /// </summary>
        private static string DataDir => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".tempData");

        /// <summary>
        /// The database lies in the folder that Init creates under the application base directory,
        /// whatever the working directory.
        /// </summary>
        public override string ConnectionString =>
            $"Data Source={Path.Combine(DataDir, "JwtDB.db")};Version=3;";

        /// <summary>
        /// The RefreshToken table schema is created or updated from the entity on startup.
        /// </summary>
        public override bool AutoSyncStructure => true;

        protected override void Init()
        {
            Directory.CreateDirectory(DataDir);
            AddEntity<JwtRefreshTokenEntity>();
        }
    }

    /// <summary>
    /// 刷新令牌存储
    /// </summary>
    [Table(Name = "RefreshToken")]
    public class JwtRefreshTokenEntity:BaseEntity
    {
        /// <summary>
        /// JWT的唯一标识符
        /// </summary>
        public string Jti { get; set; } = null!;
        /// <summary>
        /// session唯一标识符 用于关联刷新令牌
        /// </summary>
        public string SessionId { get; set; } = null!;
        /// <summary>
        /// 刷新令牌有效期
        /// </summary>
        public DateTime ValidTo { get; set; }
    }
}
