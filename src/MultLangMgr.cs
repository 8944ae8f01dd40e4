/*
 * Keeps the player's language in one static field, read by GetCurLang and changed by SwitchLang.
 */
using UnityEngine;

public class MultLangMgr : QSSingleton<MultLangMgr>
{
    public MultLangMgr()
    {
        // The static field starts as VI, but constructing the singleton resets it to ZH.
        PlayerLang = ELang.ZH;
        
    }
    /// <summary>
    /// 语言切换
    /// </summary>
    /// <param name="newLang"></param>
    public void SwitchLang(ELang newLang)
    {
        if (object.Equals(PlayerLang, newLang))
            return;

        PlayerLang = newLang;
    }

    /// <summary>
    /// 获取当前游戏语言
    /// </summary>
    /// <returns></returns>
    public ELang GetCurLang()
    {
        return PlayerLang;
    }

    static ELang PlayerLang = ELang.VI;
}
