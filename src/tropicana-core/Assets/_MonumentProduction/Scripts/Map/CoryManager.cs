/*
 * Tracks which of the current season's active businesses have auto-collect and loops an animation
 * of the Cory character over them on a timer. _automatedBusinesses lines up index-for-index with
 * the season's activeBusinesses list, and a null slot means that business is not automated.
 * Initialize fills it from user data, while HandleNewSeason and ResetOnAscension clear it and set
 * _firstAutomation so the next AddToAutomatedBusinesses starts the loop. The loop alternates
 * WaitToPlayNext and PlayNext, and each PlayNext either plays one business or reschedules itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoryManager : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private float[] _timingArray;

    private BusinessData[] _automatedBusinesses;
    private int _index;
    private bool _firstAutomation;
    
    private static CoryManager _instance;
    /// <summary>
    /// Lazily looks up the scene instance on first use and caches it.
    /// </summary>
    public static CoryManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CoryManager>();
            }
         
            return _instance;
        }
    }

    public void Initialize()
    {
        List<ActiveBusinessData> activeBusinessList = SeasonService.instance.currentSeasonData.activeBusinesses;
        _automatedBusinesses = new BusinessData[activeBusinessList.Count];

        for (int i = 0; i < activeBusinessList.Count; i++)
        {
            // Businesses without auto-collect leave their slot null, which keeps indices aligned
            // with activeBusinesses.
            if (UserData.current.GetBusinessFromBusinessData(activeBusinessList[i].businessData).hasAutoCollect == true)
            {
                _automatedBusinesses[i] = activeBusinessList[i].businessData;
                // Clearing the flag means a later AddToAutomatedBusinesses will not call
                // StartAutomationAnimation.
                _firstAutomation = false;
            }
        }
    }

    public int NumberOfAutomatedBusinesses()
    {
        int count = 0;
        
        if (_automatedBusinesses != null)
        {
            for (int i = 0; i < _automatedBusinesses.Length; i++)
            {
                if (_automatedBusinesses[i] != null)
                {
                    count++;
                }
            }
        }
        return count;
    }

    public List<Business> GetAutomatedBusinesses()
    {
        List<Business> automatedBusinessList = new List<Business>();
        
        if (_automatedBusinesses != null)
        {
            for (int i = 0; i < _automatedBusinesses.Length; i++)
            {
                if (_automatedBusinesses[i] != null)
                {
                    automatedBusinessList.Add(UserData.current.GetBusinessFromBusinessData(_automatedBusinesses[i]));
                }
            }
        }
        return automatedBusinessList;
    }

    public void HandleNewSeason()
    {
        List<ActiveBusinessData> activeBusinessList = SeasonService.instance.currentSeasonData.activeBusinesses;
        _automatedBusinesses = new BusinessData[activeBusinessList.Count];
        _firstAutomation = true;
        ScreenManager.instance.mapScreen.RefreshMainPanelCory();
    }
    
    public void AddToAutomatedBusinesses(BusinessData businessData)
    {
        List<ActiveBusinessData> activeBusinessList = SeasonService.instance.currentSeasonData.activeBusinesses;
        int previousCount = NumberOfAutomatedBusinesses();
        bool professionalReveal = false;
        // The slot to fill is the business's position in the active list, matched by reference.
        int index = activeBusinessList.FindIndex(business => business.businessData == businessData);
        _automatedBusinesses[index] = businessData;

        if (_firstAutomation)
        {
            _firstAutomation = false;
            StartAutomationAnimation();
        }
        // The reveal is flagged only when the array held no automated business before this call.
        if (previousCount == 0)
        {
            professionalReveal = true;
        }
        ScreenManager.instance.mapScreen.RefreshMainPanelCory(professionalReveal);
    }
    
    public void ResetOnAscension()
    {
        _automatedBusinesses = null;
        _index = 0;
        _firstAutomation = true;
        transform.SetParent(ScreenManager.instance.mapScreen.transform, false);
        ScreenManager.instance.mapScreen.RefreshMainPanelCory();
    }
    
    public void StartAutomationAnimation()
    {
        StartCoroutine(WaitToPlayNext());
    }

    public bool IsAnimatingOnBusiness(BusinessData businessData)
    {
        if (_automatedBusinesses != null && _automatedBusinesses.Length > 0)
        {
            // PlayNext moves _index one past the slot it just handled, so the business being
            // animated is one step back. With Length 4 and _index 0, this gives (0 + 4 - 1) % 4 =
            // 3.
            int currentIndex = (_index + _automatedBusinesses.Length - 1) % _automatedBusinesses.Length;
            if (_automatedBusinesses[currentIndex] == businessData)
            {
                return true;
            }
        }
        return false;
    }
    
    private IEnumerator WaitToPlayNext()
    {
        // The delay is chosen by the number of active businesses. With 3 active, it waits
        // _timingArray[2] seconds.
        yield return new WaitForSeconds(_timingArray[SeasonService.instance.currentSeasonData.activeBusinesses.Count - 1]);
        PlayNext();
    }

    private void PlayNext()
    {
        // Returning here without rescheduling ends the loop. Only StartAutomationAnimation starts
        // it again.
        if (_firstAutomation || !ScreenManager.instance.mapScreen.isActiveAndEnabled)
        {
            return;
        }

        // While a reveal, plot point, off-season dialog or sparkle is showing, this waits another
        // interval and retries.
        if (ScreenManager.instance.inCharacterRevealSequence == true || 
            ScreenManager.instance.inCharacterPlotPoint == true ||
            ScreenManager.instance.inOffSeasonDialog == true ||
            ScreenManager.instance.mapScreen.characterSparkleActive == true ||
            ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive() == true)
        {
            StartCoroutine(WaitToPlayNext());
            return;
        }
        
        int nextValidIndex = FindNextValidIndex();

        if (nextValidIndex != -1)
        {
            _index = nextValidIndex;

            // If the map cannot play yet, it waits and retries. Because _index still advances
            // below, the next attempt starts at the following slot.
            if (ScreenManager.instance.mapScreen.coryAnimationReady == true && _automatedBusinesses[_index] != null)
            {
                StartCoroutine(ScreenManager.instance.mapScreen.SetAndPlayCoryAnimation(_automatedBusinesses[_index]));
            }
            else
            {
                StartCoroutine(WaitToPlayNext());
            }
        }
        else
        {
            StartCoroutine(WaitToPlayNext());
        }
        _index = (_index + 1) % _automatedBusinesses.Length;
    }

    /// <summary>
    /// Scans at most one full lap starting at _index for a non-null slot whose map panel item has
    /// no camera crew assigned. When it finds one, it also stores that slot in _index. For example,
    /// with Length 3 and _index 1, if slot 1 is null and slot 2 is valid, counter ends at 1 and the
    /// method returns 2.
    /// </summary>
    private int FindNextValidIndex()
    {
        int newIndex = _index;
        int counter = 0;

        for (int i = 0; i < _automatedBusinesses.Length; i++)
        {
            if (_automatedBusinesses[newIndex] != null)
            {
                bool cameraCrewIsAssigned = ScreenManager.instance.mapScreen.GetMapPanelItem(_automatedBusinesses[newIndex]).IsCameraCrewAssigned();
                if (cameraCrewIsAssigned == false)
                {
                    _index = newIndex % _automatedBusinesses.Length;
                    break;
                }
            }
            counter++;
            newIndex = (newIndex + 1) % _automatedBusinesses.Length;
        }
        // counter reaches Length only when every slot was skipped, and in that case the method
        // returns -1.
        return (counter == _automatedBusinesses.Length) ? -1 : newIndex;
    }
}
