namespace ETModel
{
    /// <summary>
    /// 身份证: an 18-character resident id card number.
    /// </summary>
    public static class IDCardInfo
    {
        private static readonly int[] Weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };

        private const string CheckCodes = "10X98765432";

        /// <summary>
        /// 17 digits, then the check code of their weighted sum (mod 11), 'X' for 10.
        /// </summary>
        public static bool IsValid(string idCard)
        {
            if (idCard == null || idCard.Length != 18)
            {
                return false;
            }

            int sum = 0;
            for (int i = 0; i < 17; ++i)
            {
                if (idCard[i] < '0' || idCard[i] > '9')
                {
                    return false;
                }

                sum += (idCard[i] - '0') * Weights[i];
            }

            return char.ToUpperInvariant(idCard[17]) == CheckCodes[sum % 11];
        }
    }
}
