using System;

namespace BaKaAlbum
{
    /// <summary>
    /// アクティビティの種類
    /// </summary>
    [Serializable()]
    public enum eActivity
    {
        eActivity_Unknown,      // 不明
        eActivity_I_LvUp,       // LvUp(自)
        eActivity_I_Create,     // 生成(自)
        eActivity_I_Ntr,        // NTR(自)
        eActivity_I_Friend,     // フレ登録(自)
        eActivity_U_Friend,     // フレ登録(相)
        eActivity_U_Damage,     // アプローチ(相)
        eActivity_U_Ntr,        // NTR(相)
    }
}
