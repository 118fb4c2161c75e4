/*
 * UI image whose material carries an extra additive color: changing the color marks the material
 * dirty, and each rebuild returns a new copy of the base material with that color set.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdditiveImage : Image
{
    [SerializeField]
    private Color _additiveColor = new Color();
    public Color additiveColor
    {
        get
        {
            return _additiveColor;
        }
        set
        {
            // Equal colors return early so no needless material rebuild is queued.
            if (value == _additiveColor)
            {
                return;
            }

            _additiveColor = value;
            SetMaterialDirty();
        }
    }

    private Material _modifiedMaterial;

    public override Material GetModifiedMaterial(Material baseMaterial)
    {
        // The previous copy is destroyed so only one instance stays alive; the editor outside play
        // mode uses DestroyImmediate.
        if (_modifiedMaterial != null)
        {
            if (Application.isPlaying)
            {
                Destroy(_modifiedMaterial);
            }
            else
            {
                DestroyImmediate(_modifiedMaterial);
            }
        }

        _modifiedMaterial = Instantiate(base.GetModifiedMaterial(baseMaterial));

        _modifiedMaterial.SetColor("_AdditiveColor", _additiveColor);

        return _modifiedMaterial;
    }
}
