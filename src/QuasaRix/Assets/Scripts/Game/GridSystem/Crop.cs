/*
 * Shows a crop model on a field that matches its growth stage, derived each frame from the field's
 * harvest count. Update picks the stage, and the private setter rebuilds the model only when the
 * stage changes. The model is a prefab named from the field's first production task, and its
 * collider is moved onto the crop object. Once ripe, the stage holds until HarvestCrop resets it
 * to Seed.
 */
using Farmland.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Crop : MonoBehaviour
{
    public enum CropGrowStage
    {
        Seed = 1,
        Seedling = 2,
        Ripen = 3,
    }

    /// <summary>
    /// Serialized field that starts at 0, which is no named stage, unless set in the inspector; the
    /// first assignment then always differs and builds a model.
    /// </summary>
    public CropGrowStage m_growStage;
    public CropGrowStage growStage
    {
        get { return m_growStage; }
        private set
        {
            if (m_growStage == value)
            {
                return;
            }
            m_growStage = value;
            CreateModel();
        }
    }

    private Field m_field;
    public Field field { get { return m_field; } }
    private Transform m_model;

    protected float m_startClickTime;
    protected Vector3 m_startClickPos;
    protected List<RaycastResult> m_rayCastResults = new List<RaycastResult>();

    public float m_clickTime = 0.5f;
    public float m_clickOffset = 10;

    private void Start()
    {
        // CreateModel parents new models under this child, so it has to be found before the stage
        // first changes.
        m_model = transform.Find("model");
    }

    public void PlantCrop(Field field)
    {
        m_field = field;
    }

    public void HarvestCrop()
    {
        growStage = CropGrowStage.Seed;
    }

    private void Update()
    {
        if (m_field == null)
        {
            return;
        }

        // A ripe crop skips the check, so the ripen sound plays once per ripening and the model
        // stays until HarvestCrop.
        if (growStage == CropGrowStage.Ripen)
        {
            return;
        }
        if (m_field.listTasks == null || m_field.listTasks.Count == 0)
        {
            return;
        }

        // Threshold for ripeness. Example: baseMaxCapacity 20 and HarvestMinPropField 0.5 give
        // growingSum 10. Counts from 10 ripen, counts from 5 (10/2 in integer division) show a
        // seedling, and lower counts stay a seed.
        int growingSum = (int)(m_field.buildData.baseMaxCapacity * Singleton<UtilityDataMgr>.Instance.ConfigData.HarvestMinPropField);

        if (m_field.buildData.harvestTotalCnt >= growingSum)
        {
            growStage = CropGrowStage.Ripen;
            SoundMgr.instace.PlaySound(SoundType.CropRipen, false);
        }
        else if (m_field.buildData.harvestTotalCnt >= growingSum / 2)
        {
            growStage = CropGrowStage.Seedling;
        }
        else
        {
            growStage = CropGrowStage.Seed;
        }
    }

    private void CreateModel()
    {
        // Destroy takes effect at the end of the frame, so childCount stays constant during the
        // loop and every old model is removed.
        for (int i = 0; i < m_model.childCount; i++)
        {
            Destroy(m_model.GetChild(i).gameObject);
        }

        if (m_field.listTasks == null || m_field.listTasks.Count == 0)
        {
            return;
        }

        ProduceTaskData task = m_field.listTasks[0];
        // The prefab name is the task resource's prefab plus the stage number; for example, a
        // Seedling of prefab P loads P_2.
        string resName = task.m_rscData.prefab + "_" + ((int)m_growStage);
        GameObject prefab = SingletonMonoBehaviour<ResourceCacheMgr>.Instance.Load(resName) as GameObject;
        if (prefab != null)
        {
            GameObject model = GameObject.Instantiate(prefab);
            model.transform.SetParent(m_model);
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = Vector3.one;
            model.transform.localEulerAngles = Vector3.zero;
            model.name = m_growStage.ToString();
            AddModelCollider(model);
        }
    }

    private void AddModelCollider(GameObject model)
    {
        // Only capsule and box colliders are copied onto the crop object, reusing one of that type
        // already there. The prefab's collider is then destroyed, so only the root's collider of
        // that shape remains. Any other collider type stays on the model.
        Collider component = model.GetComponent<Collider>();
        CapsuleCollider capsule = component as CapsuleCollider;
        if (capsule != null)
        {
            CapsuleCollider addCapsule = GetComponent<CapsuleCollider>();
            if(addCapsule == null)
            {
                addCapsule = gameObject.AddComponent<CapsuleCollider>();
            }
            addCapsule.center = capsule.center;
            addCapsule.radius = capsule.radius;
            addCapsule.height = capsule.height;
            Destroy(capsule);
        }
        else
        {
            BoxCollider box = component as BoxCollider;
            if (box != null)
            {
                BoxCollider addBox = GetComponent<BoxCollider>();
                if (addBox == null)
                {
                    addBox = gameObject.AddComponent<BoxCollider>();
                }
                addBox.center = box.center;
                addBox.size = box.size;
                Destroy(box);
            }
        }
    }
}
