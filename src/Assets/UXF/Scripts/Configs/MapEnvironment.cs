/*
 * Field-only record for mapEnvironment, keyed by id, with three string fields.
 */
using UnityEngine;
using DBExtension;

[Table(Table = "mapEnvironment")]
public class MapEnvironmentData
{
    [Key]
    public int id;
    public string footPrintLeft;
    public string footPrintRight;
    public string smoke;
}
