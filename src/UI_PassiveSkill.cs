/*
 * Shows or hides the bush, fog and rock obstacle objects, choosing for each between a normal
 * version (index 0) and a skill version (index 1). The skill version appears only when the first
 * sailor listed for the avoid-environment skill is owned and has reached the level that obstacle
 * needs: 1 for fog, 2 for rocks, 3 for bushes. The out flag reports whether the skill version was
 * chosen. Hiding turns off every object in that array.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_PassiveSkill : MonoBehaviour {
    [SerializeField] GameObject[] bushs;
    [SerializeField] GameObject[] fogs;
    [SerializeField] GameObject[] rocks;

    public void BushSetActive(bool active, out bool isSkillActive)
    {
        // Stays false when hiding, when the skill list is empty, or when the sailor falls short.
        isSkillActive = false;
        if (active)
        {
            List<ESailor> skillList = SailorDataManager.Instance.skill_avoidEnvironment;
            // An empty skill list leaves the bush objects as they were, neither shown nor hidden.
            if(skillList.Count > 0)
            {
                MySailorInventory sailor = MyInventoryDataManager.Instance.GetMySailorData(skillList[0]);
                // Example: an owned sailor at level 2 passes the fog and rock checks but not this
                // one, so bushes show their normal version.
                if (sailor.isHave && sailor.level >= 3)
                {
                    bushs[0].SetActive(false);
                    bushs[1].SetActive(true);
                    isSkillActive = true;
                }
                else
                {
                    bushs[0].SetActive(true);
                    bushs[1].SetActive(false);
                }
            }
            
        }
        else
        {
            foreach(GameObject g in bushs)
            {
                g.SetActive(false);
            }
        }
    }
    public void FogSetActive(bool active, out bool isSkillActive)
    {
        isSkillActive = false;
        if (active)
        {
            List<ESailor> skillList = SailorDataManager.Instance.skill_avoidEnvironment;
            if (skillList.Count > 0)
            {
                MySailorInventory sailor = MyInventoryDataManager.Instance.GetMySailorData(skillList[0]);
                if (sailor.isHave && sailor.level >= 1)
                {
                    fogs[0].SetActive(false);
                    fogs[1].SetActive(true);
                    isSkillActive = true;
                }
                else
                {
                    fogs[0].SetActive(true);
                    fogs[1].SetActive(false);
                }
            }
        }
        else
        {
            foreach (GameObject g in fogs)
            { 
                g.SetActive(false);
            }
        }
    }
    public void RockSetActive(bool active, out bool isSkillActive)
    {
        isSkillActive = false;
        if (active)
        {
            List<ESailor> skillList = SailorDataManager.Instance.skill_avoidEnvironment;
            if (skillList.Count > 0)
            {
                MySailorInventory sailor = MyInventoryDataManager.Instance.GetMySailorData(skillList[0]);
                if (sailor.isHave && sailor.level >= 2)
                {
                    rocks[0].SetActive(false);
                    rocks[1].SetActive(true);
                    isSkillActive = true;
                }
                else
                {
                    rocks[0].SetActive(true);
                    rocks[1].SetActive(false);
                }
            }
        }
        else
        {
            foreach (GameObject g in rocks)
            {
                g.SetActive(false);
            }
        }
    }
}
