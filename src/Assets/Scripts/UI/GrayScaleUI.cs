/*
 * Gives an Image its own copy of a configured gray-scale material and sets the shader's gray-scale
 * amount on that copy.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrayScaleUI : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// The Inspector slider limits the starting amount to 0..1; SetGrayScaleValue itself accepts
    /// any float.
    /// </summary>
    [Range(0, 1f)]
    [SerializeField] private float _grayScaleAmount;

    private Image _image;

    #endregion

    #region Public Methods

    private void Awake()
    {
        _image = GetComponent<Image>();

        // Instantiating a copy keeps the amount separate for each image; DataManager's
        // configuration must be loaded before this Awake runs.
        _image.material = Instantiate(DataManager.instance.coreConfigurationData.grayScale);
        SetGrayScaleValue(_grayScaleAmount);
    }

    private void OnDestroy()
    {
        _image.material = null;
    }

    public void SetGrayScaleValue(float amount)
    {
        _image.material.SetFloat("_GrayscaleAmount", amount);
    }

    #endregion
}
