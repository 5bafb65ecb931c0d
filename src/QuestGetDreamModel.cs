/// <summary>
/// 夢成し情報
/// </summary>
public class QuestGetDreamModel : BaseModel
{
    /// <summary>
    /// Request path for this model, stored under the name URL.
    /// </summary>
    public static string URL = "ajax/quest/getdream";
    ///<summary>
    /// クエスト情報
    ///</summary>
    public Param result = new Param();

    /// <summary>
    /// 夢成し情報
    /// </summary>
    [System.Serializable]
    public class Param
    {
        /// <summary>
        /// ユーザ情報
        /// </summary>
        private UnitModel.Param _unit;

        /// <summary>
        /// ユーザ情報
        /// </summary>
        public UnitModel.Param unit
        {
            // Built lazily on first read. The new UnitModel.Param takes the card and weapon
            // objects this Param holds at that moment, plus a fresh TownParamInfo, and is reused
            // after that. Replacing card or weapon after the first read is not reflected in unit.
            get
            {
                if (this._unit == null)
                {
                    this._unit = new UnitModel.Param();
                    this._unit.m_CachedCard = this.card;
                    this._unit.m_CachedWeapon = this.weapon;
                    this._unit.m_CachedTownParam = new UnitModel.Param.TownParamInfo();
                }
                return this._unit;
            }
        }

        /// <summary>
        /// カード情報
        /// </summary>
        public CardModel.Param card = new CardModel.Param();
        /// <summary>
        /// 武器情報
        /// </summary>
        public WeaponModel.Param weapon = new WeaponModel.Param();
        /// <summary>
        /// クエスト情報
        /// </summary>
        public QuestModel.Param quest = new QuestModel.Param();
    }
}
