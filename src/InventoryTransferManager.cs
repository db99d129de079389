using UnityEngine;

public class InventoryTransferManager : TransferManager {

    /// <summary>
    /// Gives items in this drawer a DropAction as their transfer.
    /// </summary>
    public override IAction TransferAction(Item item) {
        return new DropAction(item);
    }
}
