/// <summary>
/// Building that adds nothing to the base Build behaviour.
/// </summary>
public class HugeHabitatBuilding : Farmland.Build {
}
