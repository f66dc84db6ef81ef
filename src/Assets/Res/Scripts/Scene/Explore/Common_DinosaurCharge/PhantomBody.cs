/*
 * Tags a trigger body with its logical owner, so damage zones can ask whether it may be hit and
 * route damage to the player, an animal or a plant. Each SetLogicOwnerAs call sets both the type
 * and the owner that later checks use.
 */
using UnityEngine;

public class PhantomBody : MonoBehaviour
{
	public enum PhantomBodyType
	{
		none = 0,
		player = 1,
		animal = 2,
		plant = 3
	}

	public PhantomBodyType m_phantomBodyType;

	private SpawnableAnimal m_animal;
	private Plant m_plant;

	public void SetLogicOwnerAsPlayer()
	{
		m_phantomBodyType = PhantomBodyType.player;
	}

	public void SetLogicOwnerAsAnimal(SpawnableAnimal animal)
	{
		m_animal = animal;
		m_phantomBodyType = PhantomBodyType.animal;
	}

	public void SetLogicOwnerAsPlant(Plant p)
	{
		m_plant = p;
		m_phantomBodyType = PhantomBodyType.plant;
	}

	public bool IsValidTarget(bool forceTrapAnimal = false)
	{
		switch (m_phantomBodyType)
		{
			case PhantomBodyType.player:
				return true;

			// With forceTrapAnimal only trapping counts; otherwise sneaking or attacking does. A
			// none type, or a trap check that fails, returns false.
			case PhantomBodyType.animal:
				if (forceTrapAnimal)
				{
					if (m_animal.CanBeTrapped())
					{
						return true;
					}
				}
				else
				{
					return m_animal.CanBeSneaked() || m_animal.CanBeAttacked();
				}
				break;

			case PhantomBodyType.plant:
				return m_plant.CanBeAttacked();
		}

		return false;
	}

	public void TakeDamage(int dmg)
	{
		switch (m_phantomBodyType)
		{
			case PhantomBodyType.player:
				ExploreMgr.Instance.OnHit_Player(dmg);
				break;
			case PhantomBodyType.animal:
				m_animal.TakeDamage(dmg);
				break;
			case PhantomBodyType.plant:
				m_plant.TakeDamage(dmg);
				break;
		}
	}
}
