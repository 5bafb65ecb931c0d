/*
 * Describes the explore deck update endpoint as a request path plus a result holding explore
 * entries and card data, with both lists starting empty rather than null.
 */
using System.Collections.Generic;

/// <summary>
/// UpdateExploreDeck.
/// 探索デッキ更新
/// </summary>
public class UpdateExploreDeck : BaseModel
{
    /// <summary>
    /// Static and not readonly, so the path can be reassigned at runtime.
    /// </summary>
    public static string URL = "ajax/explore/updatedeck";

    public class Param
    {
        /// <summary>
        /// 探索情報リスト.
        /// 1要素目のみ隔離中の情報
        /// 既存の探索を引き継ぐ場合は入れる
        /// </summary>
        public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();

        /// <summary>
        /// カード情報はUserExploreModelに含まれる場合と同様のオブジェクト.
        /// </summary>
        public List<CardModel.Param> cards = new List<CardModel.Param>();
    }

    public Param result = new Param();
}
