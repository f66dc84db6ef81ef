/*
 * Field-only record for the furniture table, keyed by id, with no logic.
 */
using System.Collections.Generic;
using DBExtension;

[Table(Table = "furniture")]
public class InternalDecoCfgData
{
    [Key]
    public int id;
    public int type;//内装类型
    public string prefab;//模型
    public KeyValuePair<int, int> installCost;//安装费用
    public List<int> fitType;//需要的内装类型
}
