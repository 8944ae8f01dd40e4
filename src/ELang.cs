/// <summary>
/// 游戏语言
/// </summary>
public enum ELang
{
    ZH,
    VI,
}
