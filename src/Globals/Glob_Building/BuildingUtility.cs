/*
 * Builds the scene objects for farm buildings. CreateBuildGameobject makes a root object with a
 * "model" child under the BuildingMgr root, placed on the world grid and put on the "Build" layer.
 * CreateBuild uses that object, adds the Build subclass chosen by AddBuildComponent from the
 * configured function, then positions, rotates, names and registers it on the grid.
 * MoveCameraToBuilding focuses the play camera on a building of a given function.
 */
using Farmland;
using System.Collections.Generic;
using UnityEngine;

public class BuildingUtility
{
	public static GameObject CreateBuildGameobject(int posX,int posZ)
	{
		GameObject root = new GameObject();
		root.transform.SetParent(BuildingMgr.Instance.BuildingRoot);
		root.transform.localScale = Vector3.one;
		root.transform.localEulerAngles = Vector3.zero;
		GameObject modelObj = new GameObject("model");
		modelObj.transform.SetParent(root.transform);
		modelObj.transform.localScale = Vector3.one;
		modelObj.transform.localPosition = Vector3.zero;
		modelObj.transform.localEulerAngles = Vector3.zero;
		Vector3 pos = Vector3.zero;
		// Grid cells map to world units by CellSize, e.g. CellSize 2 and posX 3 give x = 6; y
		// stays 0.
		pos.x = World.Instance.CellSize * posX;
		pos.z = World.Instance.CellSize * posZ;
		root.transform.position = pos;
		modelObj.layer = LayerMask.NameToLayer("Build");
		root.layer = LayerMask.NameToLayer("Build");
		return root;
	}

	public static Build CreateBuild(Farmland.Data.BuildingData bldData)
	{
		GameObject buildObj = CreateBuildGameobject(bldData.m_rtData.m_posX,bldData.m_rtData.m_posZ);
		// Without config data no Build component is added and null is returned.
		if(bldData.m_cfgData == null)
		{
			return null;
		}
		// The config stores the function as a number, cast here to pick the component type.
		Build build = AddBuildComponent(buildObj,(Farmland.Data.BuildingFunction)bldData.m_cfgData.function);
		// buildData is assigned before the rotation, positioning and Build calls below run.
		build.buildData = bldData;
		// Rotation in degrees about the Y axis goes on the build's modelRoot, not on the root
		// object.
		build.modelRoot.localEulerAngles = Vector3.up * bldData.m_rtData.m_rotate;
		// The height comes from the build, and x and z from its own cell conversion, replacing the
		// plain cell position set by CreateBuildGameobject.
		Vector3 pos = Vector3.up * build.GetHeight();
		pos.x = build.WorldToRealPosX(bldData.m_rtData.m_posX);
		pos.z = build.WorldToRealPosZ(bldData.m_rtData.m_posZ);
		buildObj.transform.position = pos;
		build.CreateModel();
		build.UpdateLevelUpUI();
		// The object is named by its runtime id.
		buildObj.name = bldData.m_rtData.m_id.ToString();
		// The cell at the building's grid position is marked occupied.
		build.SetBuildCellType(bldData.m_rtData.m_posX,bldData.m_rtData.m_posZ,CellType.occupied);
		return build;
}

	public static Build AddBuildComponent(GameObject buildObj,Farmland.Data.BuildingFunction bldFunction)
	{
		Build build = null;		
		// Each known function maps to one Build subclass; any other value gets the base Build.
		if(bldFunction == Farmland.Data.BuildingFunction.FIELD){
			build = buildObj.AddComponent<Field>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.FEED_MILL){
			build = buildObj.AddComponent<ProduceBuilding>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.FARM_CENTER){
			build = buildObj.AddComponent<FarmCenter>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.STABLE){
			build = buildObj.AddComponent<Stable>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.BREED_HOUSE){
			build = buildObj.AddComponent<BreedHouse>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.ORDER){
			build = buildObj.AddComponent<OrderBoard>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.EXPLORE){
			build = buildObj.AddComponent<Dock>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.Market){
			build = buildObj.AddComponent<Market>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.DESTROYABLE_DECORATION){
			build = buildObj.AddComponent<DestroyAbleDecoration>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.HugeHabitatBuilding){
			build = buildObj.AddComponent<HugeHabitatBuilding>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.HatchCave){
			build = buildObj.AddComponent<HatchCave>();
		}
		else if(bldFunction == Farmland.Data.BuildingFunction.Clan){
			build = buildObj.AddComponent<Tribe>();
		}
		else{
			build = buildObj.AddComponent<Build>();		
		}

		// Editor mode also adds EditBuildingParam to the same object.
		if (Core.Instance.m_editorMode)
		{
			buildObj.AddComponent<EditBuildingParam>();
		}

		return build;
	}

	public static void MoveCameraToBuilding(Farmland.Data.BuildingFunction fun)
	{
		List<Farmland.Build> builds = BuildingMgr.Instance.GetBuildingsByFunction(fun);
		// Nothing happens when no building has this function; otherwise the first in the returned
		// list is used.
		if(builds != null && builds.Count >0){
			Core.Instance.CurrentIsland.m_playModeCamera.FocusMove(builds[0].gameObject);
		}
	}
}
