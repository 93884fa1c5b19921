/*
 * Tutorial version of the world brick spawner. It only stores the phase it is given. Each allowed
 * spawn takes the tutorial brick type from its pool, places it, fills its content, records its
 * prefab type and announces the new brick.
 */
using UnityEngine;


public class TutorialBrickSpawner : WorldBrickSpawner
{
	private int _currentTutorialPhase;

	public TutorialBrickSpawner ()
	{
	}

	public override void SetPhase(int phase)
	{
		_currentTutorialPhase = phase;
	}

	public override void SelectAndSpawnBrick()
	{
		if(CanSpawn)
		{
            GameObject newBrick = PoolManager.Instance.BrickTutorialPool.GetObjectForType(PoolableObject.Types.Brick_Tutorial_00, false);
            PlaceBrickInWorld(newBrick);
            brickFactory.InitBrickContent(newBrick);
            PoolableObject poolableObject = newBrick.GetComponent<PoolableObject>();
            // SpawnedBricks keeps each prefab type once, so spawning the same brick again adds no
            // duplicate.
            if (!SpawnedBricks.Contains(poolableObject.PrefabType))
              SpawnedBricks.Add(poolableObject.PrefabType);
            OnNewBrickSpawnedEvent.Invoke(newBrick);
		}
	}
}
