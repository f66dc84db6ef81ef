/*
 * Field-only record for translation, keyed by a string id, with an en text.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;
using SimpleJSON;
using DBExtension;

[Table(Table = "translation")]
public class TranslationData
{
    [Key]
    public string id;
    public string en;
}
