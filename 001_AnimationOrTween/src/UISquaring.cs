/*
 * Keeps target square, sized to the smaller side of parent, on Start and on each parent onChange
 * while enabled; a 300x200 parent gives 200x200.
 */
using UnityEngine;

public class UISquaring : MonoBehaviour {
    
    [SerializeField] private UIWidget parent;
    [SerializeField] private UIWidget target;

    private void OnEnable() {
        parent.onChange += HandleOnChange;
    }

    private void OnDisable() {
        parent.onChange -= HandleOnChange;
    }

    private void Start() {
        HandleOnChange();
    }

    void HandleOnChange() {
        int size = Mathf.Min(parent.width, parent.height);
        target.height = size;
        target.width = size;
    }    
}
