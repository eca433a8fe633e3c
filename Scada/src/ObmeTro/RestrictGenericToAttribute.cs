namespace ObmeTro;

/// <summary>
/// 限制此特性所标记的方法只能在泛型类型是指定的Type类型时使用
/// 支持限制类型参数。
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class RestrictGenericToAttribute : Attribute
{
    /// <summary>
    /// 获取允许使用的类型集合。
    /// </summary>
    public Type[] AllowedTypes { get; }

    /// <summary>
    /// 初始化 <see cref="RestrictGenericToAttribute"/> 类的新实例。
    /// </summary>
    /// <param name="allowedTypes">允许的类型数组。</param>
    public RestrictGenericToAttribute(params Type[] allowedTypes)
    {
        // The types are stored exactly as passed; a call with no arguments gives an empty array.
        AllowedTypes = allowedTypes;
    }
}
