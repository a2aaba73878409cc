/*
 * Exposes an editable list of other triggers linked to this one.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoverTransferTrigger : MonoBehaviour {
    public List<CoverTransferTrigger> linkedTriggers = new List<CoverTransferTrigger>();
}
