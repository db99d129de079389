using UnityEngine;

public class InteractionTransferManager : TransferManager {

    /// <summary>
    /// Gives items in this drawer a PickUpAction as their transfer.
    /// </summary>
    public override IAction TransferAction(Item item) {
        return new PickUpAction(item);
    }
}
