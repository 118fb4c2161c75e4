/*
 * Holds the map's character widgets and passes setup, cleanup, sparkle, trade-bubble and
 * visibility requests on to them. There are three main characters that can trade, three animal
 * characters and the _charCory character. Setup stores the map screen and hides the trade-bubble
 * buttons, while SetupCharacters and CleanupCharacters pass the call on to all seven widgets.
 * Characters are matched by comparing CharacterData with ==. The animator on _charCory is driven
 * by triggers chosen from its unlock state and the number of automated businesses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainCharacterPanel : MonoBehaviour
{
    [SerializeField] private MapMainCharacter _mainCharJulian;
    [SerializeField] private Button _tradeBubbleJulian;
    [SerializeField] private MapMainCharacter _mainCharBubbles;
    [SerializeField] private Button  _tradeBubbleBubbles;
    [SerializeField] private MapMainCharacter _mainCharRicky;
    [SerializeField] private Button  _tradeBubbleRicky;
    [SerializeField] private MapMainCharacter _charCory;
    
    [SerializeField] private MapMainCharacter _animalCharSteveFrench;
    [SerializeField] private MapMainCharacter _animalCharWillyGoat;
    [SerializeField] private MapMainCharacter _animalCharOrangie;
    [SerializeField] private RectTransform _tapPowerUpgradeTransform;

    public RectTransform tapPowerUpgradeTransform
    {
        get { return _tapPowerUpgradeTransform; }
    }

    private MapScreen _mapScreen;

    /// <summary>
    /// Starts with all three trade-bubble buttons hidden.
    /// </summary>
    public void Setup(MapScreen mapScreen)
    {
        _mapScreen = mapScreen;
        _tradeBubbleJulian.gameObject.SetActive(false);
        _tradeBubbleBubbles.gameObject.SetActive(false);
        _tradeBubbleRicky.gameObject.SetActive(false);
    }

    public void SetupCharacters()
    {
        _mainCharJulian.Setup();
        _mainCharBubbles.Setup();
        _mainCharRicky.Setup();
        _charCory.Setup();
        _animalCharSteveFrench.Setup();
        _animalCharWillyGoat.Setup();
        _animalCharOrangie.Setup();
        // Sets the initial state of _charCory without a fade, so it goes straight to Idle or
        // Hidden.
        UpdateCory(false);
    }

    public void CleanupCharacters()
    {
        _mainCharJulian.Cleanup();
        _mainCharBubbles.Cleanup();
        _mainCharRicky.Cleanup();
        _charCory.Cleanup();
        _animalCharSteveFrench.Cleanup();
        _animalCharWillyGoat.Cleanup();
        _animalCharOrangie.Cleanup();
    }

    /// <summary>
    /// Shows the character only when it is assigned, unlocked for the user, and CoryManager reports
    /// zero or fewer automated businesses. Example: with one automated business it is hidden,
    /// fading out only if useFade is true.
    /// </summary>
    public void UpdateCory(bool useFade = false)
    {
        bool show = false;
        if (_charCory != null && UserData.current.IsCharacterUnlocked(_charCory.characterData) && CoryManager.Instance.NumberOfAutomatedBusinesses() <= 0)
        {
            show = true;
        }
        ShowCory(show, useFade);
    }

    /// <summary>
    /// Picks exactly one animator trigger. Hiding with a fade uses "Fade", showing uses "Idle"
    /// whatever useFade is, and hiding without a fade uses "Hidden". The default here is to fade,
    /// unlike UpdateCory.
    /// </summary>
    public void ShowCory(bool show, bool useFade = true)
    {
        if (_charCory != null)
        {
            if (show == false && useFade == true)
            {
                _charCory.GetComponent<Animator>().SetTrigger("Fade");
            }
            else if (show == true)
            {
                _charCory.GetComponent<Animator>().SetTrigger("Idle");
            }
            else
            {
                _charCory.GetComponent<Animator>().SetTrigger("Hidden");
            }
        }
    }

    /// <summary>
    /// Refreshes trades only on the three main characters. The animals and _charCory are not
    /// included.
    /// </summary>
    public void RefreshCharacterTrades()
    {
        _mainCharJulian.RefreshTrade();
        _mainCharBubbles.RefreshTrade();
        _mainCharRicky.RefreshTrade();
    }

    /// <summary>
    /// True when the data belongs to any of the seven widgets. The grouping of the checks does not
    /// change the result.
    /// </summary>
    public bool ContainsCharacter(CharacterData characterData)
    {
        if (characterData == _mainCharJulian.characterData || 
            characterData == _mainCharBubbles.characterData || 
            characterData == _mainCharRicky.characterData)
        {
            return true;
        }
        else if (characterData == _animalCharSteveFrench.characterData || characterData == _animalCharWillyGoat.characterData || characterData == _animalCharOrangie.characterData)
        {
            return true;
        }
        else  if (characterData == _charCory.characterData)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Lets callers tell the _charCory character's data apart from the other characters' data.
    /// </summary>
    public bool IsCoryData(CharacterData characterData)
    {
        if (characterData == _charCory.characterData)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sparkles the first widget whose data matches. Data that matches no widget does nothing.
    /// </summary>
    public void RevealCharacter(CharacterData characterData)
    {
        if (characterData == _mainCharJulian.characterData)
        {
            _mainCharJulian.ShowSparkle();
        }
        else if (characterData == _mainCharBubbles.characterData)
        {
            _mainCharBubbles.ShowSparkle();
        }
        else if (characterData == _mainCharRicky.characterData)
        {
            _mainCharRicky.ShowSparkle();
        }
        else if (characterData == _charCory.characterData)
        {
            _charCory.ShowSparkle();
        }
        else if (characterData == _animalCharSteveFrench.characterData)
        {
            _animalCharSteveFrench.ShowSparkle();
        }
        else if (characterData == _animalCharWillyGoat.characterData)
        {
            _animalCharWillyGoat.ShowSparkle();
        }
        else if (characterData == _animalCharOrangie.characterData)
        {
            _animalCharOrangie.ShowSparkle();
        }
    }

    /// <summary>
    /// Builds a new list on each call. The three main characters are always included, then
    /// _charCory and the animals in field order, but only those whose own GameObject is activeSelf.
    /// The parents' active state is ignored.
    /// </summary>
    public List<MapMainCharacter> GetCharacterList()
    {
        List<MapMainCharacter> characterList = new List<MapMainCharacter>();
        characterList.Add(_mainCharJulian);
        characterList.Add(_mainCharBubbles);
        characterList.Add(_mainCharRicky);
        if (_charCory.gameObject.activeSelf)
        {
            characterList.Add(_charCory);
        }
        
        
        if (_animalCharSteveFrench.gameObject.activeSelf)
        {
            characterList.Add(_animalCharSteveFrench);
        }
        
        if (_animalCharWillyGoat.gameObject.activeSelf)
        {
            characterList.Add(_animalCharWillyGoat);
        }
        
        if (_animalCharOrangie.gameObject.activeSelf)
        {
            characterList.Add(_animalCharOrangie);
        }
        
        return characterList;
    }

    /// <summary>
    /// Applies to the three main characters only: true calls ShowTrade(true) and false calls
    /// HideTrade(false).
    /// </summary>
    public void ShowTradeBubbles(bool show)
    {
        if (show)
        {
            _mainCharJulian.ShowTrade(true);
            _mainCharBubbles.ShowTrade(true);
            _mainCharRicky.ShowTrade(true);
        }
        else
        {
            _mainCharJulian.HideTrade(false);
            _mainCharBubbles.HideTrade(false);
            _mainCharRicky.HideTrade(false);
        }
    }
}
