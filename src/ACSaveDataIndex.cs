// 共通で保存する必要のあるセーブ出力用の固定index
public class ACSaveDataIndex
{
    public const long User = 0;

    /// <summary>
    /// Area entries take indexes from 10000 to 30000, well away from User at 0.
    /// </summary>
    public const long AreaData_Start = 10000;
    public const long AreaData_End = 30000;
};
