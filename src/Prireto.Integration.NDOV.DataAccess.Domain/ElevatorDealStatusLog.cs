namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// One logged elevator deal status (table elevator_deal_status_logs), trimmed by CleanupOldDataAsync.
/// </summary>
public class ElevatorDealStatusLog
{
    public long Id { get; set; }
    public DateTime LogDateTime { get; set; }
}
