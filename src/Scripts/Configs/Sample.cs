/*
 * Field-only record for the sample table, keyed by id, with string, int list and int-pair list
 * fields.
 */
using System.Collections.Generic;
using Farmland;
using Farmland.Data;
using DBExtension;

[Table(Table = "sample")]
public class Sample {
	[Key]
	public int id;
	public string name;
	public string desc;
	public List<int> items;
	public List<KeyValuePair<int,int>> friends;
}
