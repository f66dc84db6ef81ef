namespace Farmland.Data {
    /// <summary>
    /// 孵化资源品质 (dinosaurHatchResource.Quality): 1 unlocks at hatch cave level
    /// HatchCaveResourceQualityBuildingUnlockLevel_1, 2 at level _2.
    /// </summary>
    public enum HatchEggQualityType {
        Normal = 1,
        High = 2
    }
}
