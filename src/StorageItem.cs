/*
 * A storage slot that adds nothing to the shared bag item behaviour.
 */
using UnityEngine;

public class StorageItem : BagBaseItem
{
    
}
