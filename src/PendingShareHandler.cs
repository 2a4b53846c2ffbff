using QuateVia.user;
using UnityEngine;

/// <summary>
/// Both callbacks are empty, so this component has no runtime behaviour.
/// </summary>
public class PendingShareHandler : MonoBehaviour
{

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

}
