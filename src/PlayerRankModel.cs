/// <summary>
/// Holds a rank, name and maximum stamina; result starts null until assigned.
/// </summary>
public class PlayerRankModel : BaseModel
{
    public class Param
    {
        public int rank;
        public string name = string.Empty;
        public int stamina_max;
    }


    /// <summary>
    /// パラメーター
    /// </summary>
    public Param result;
}
