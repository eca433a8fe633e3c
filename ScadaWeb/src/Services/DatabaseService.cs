/*
 * Keeps single-use session ids in memory together with their UTC creation time. AddSession stores
 * an id, and CheckAndRemoveSid consumes it, succeeding only within 30 minutes of creation. Expired
 * entries are swept lazily by whichever member runs first after each five-minute gap, so no timer
 * is involved.
 */
using System.Collections.Concurrent;

namespace Scada.Web.Services;

public class DatabaseService
{
    private readonly ConcurrentDictionary<string, DateTime> _sessionCache;
    private readonly TimeSpan _sessionExpiration = TimeSpan.FromMinutes(30);
    private readonly TimeSpan _cleanupInterval = TimeSpan.FromMinutes(5);

    public DatabaseService()
    {
        _sessionCache = new ConcurrentDictionary<string, DateTime>();
    }


    /// <summary>
    /// Adding a sid that already exists overwrites its time, which restarts its 30 minutes.
    /// </summary>
    public void AddSession(string sid)
    {
        // 惰性清理过期会话
        CleanupExpiredSessions();

        // 添加会话，记录当前UTC时间作为创建时间
        _sessionCache[sid] = DateTime.UtcNow;
    }

    public bool CheckAndRemoveSid(string sid)
    {
        // 定期清理过期会话
        CleanupExpiredSessions();

        // 取出并移除会话，同一会话只有一个请求能取到
        if (_sessionCache.TryRemove(sid, out DateTime createTime))
        {
            // 检查会话是否有效 (当前时间 - 创建时间 <= 过期时长)
            if (DateTime.UtcNow - createTime <= _sessionExpiration)
            {
                // For example, a sid stored at t and checked at t+29 min gives true. At t+31 min
                // the entry is still removed but false is returned, and a repeat check fails
                // unless the sid is added again.
                return true;
            }
            // 会话已过期，已移除
        }

        return false;
    }

    // 定期清理过期会话（防止内存泄漏）
    private DateTime _lastCleanupTime = DateTime.MinValue;

    private void CleanupExpiredSessions()
    {
        var now = DateTime.UtcNow;

        // 每5分钟清理一次
        if (now - _lastCleanupTime < _cleanupInterval)
            return;

        _lastCleanupTime = now;

        // 清理过期会话
        var expiredKeys = new List<string>();
        foreach (var kvp in _sessionCache)
        {
            // Uses strictly greater than, so an entry exactly 30 minutes old survives here, which
            // agrees with the <= test in CheckAndRemoveSid.
            if (now - kvp.Value > _sessionExpiration)
            {
                expiredKeys.Add(kvp.Key);
            }
        }

        // 移除过期会话
        foreach (var key in expiredKeys)
        {
            _sessionCache.TryRemove(key, out _);
        }
    }

    // 获取当前活跃会话数量（用于监控）
    public int ActiveSessionCount
    {
        get
        {
            CleanupExpiredSessions();
            return _sessionCache.Count;
        }
    }
}
