/// <summary>
/// Inspector group of the shooting debug tools (GamePlayVariables.debugShootTools); nothing reads
/// it in the game.
/// </summary>
[System.Serializable]
public class debugVector
{
}
