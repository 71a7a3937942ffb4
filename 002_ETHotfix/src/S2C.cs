namespace ETHotfix
{
    /// <summary>
    /// Extra messages (Player.AddExtraMessage) the team commands send.
    /// </summary>
    public enum S2C
    {
        // ExtraRefleshTeamUnit is the slot change (team no, slot) that TeamPresetAutoFillServerService sends as 53;
        // ExtraRefleshTeam (team type, team no, team no) is guessed beside it.
        ExtraRefleshTeam = 52,
        ExtraRefleshTeamUnit = 53,
    }
}
