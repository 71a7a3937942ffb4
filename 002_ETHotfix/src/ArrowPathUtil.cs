namespace ETHotfix
{
    /// <summary>
    /// Aiming a shot at a running target: the target runs against the shooter's facing (forward),
    /// so the shot aims where the target will be when a shot at that point arrives.
    /// </summary>
    public static class ArrowPathUtil
    {
        /// <summary>
        /// The point to aim at: desPos moved against forward by the target's run over the shot's
        /// flight time (the distance from startPos at speed); desPos when the shot has no speed.
        /// </summary>
        public static Fix3 LockDesWithState(int forward, Fix64 speed, Fix64 moveSpeed, Fix3 startPos, Fix3 desPos)
        {
            if (speed <= Fix64.zero)
            {
                return desPos;
            }
            Fix64 time = (desPos - startPos).magnitude2 / speed;
            Fix3 result = desPos;
            result.x -= forward * moveSpeed * time;
            return result;
        }
    }
}
