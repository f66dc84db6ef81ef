/*
 * Plain data holder for one spawn entry: a type, three ids, a name, a path, a flag and an int
 * parameter.
 */
using UnityEngine;

public class SpawnInfo
{
	public int type;
    public int id;
	public int enemy_id;
	public string name;
	public string path;
	public bool spawn_or_reward;
	public int param;
}
