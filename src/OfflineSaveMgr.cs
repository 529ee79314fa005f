using System.Collections.Generic;

/// <summary>
/// The pets made on this device in this session.
/// </summary>
public class OfflineSaveMgr
{
    public static readonly OfflineSaveMgr Instance = new OfflineSaveMgr();

    public List<OfflinePet> AllOfflinePet = new List<OfflinePet>();
}
