using System;

namespace UnityEngine.Purchasing.Security
{
    public class AppleTangle
    {
        /// <summary>
        /// Decoded from Base64 once, when the class is first used; Data() passes this decoded array
        /// on, never the text.
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("UMrMylTWcgh4vebUD8Fjm/7fXZd51gNiN/iiw9STvDjUvTmdOH8AjiYpJiwuOyYgIW8OOjsnID0mOzZ+WX9bSUwaS0xcQg4/PyMqbx0gIDtlyQfJuEJOTkpKT38tfkR/RklMGs1OT0lGZckHybgsK0pOf869f2VJOyYpJiwuOypvLTZvLiE2bz8uPTt/zUv0f81M7O9MTU5NTU5Nf0JJRiMqbwYhLGF+aX9rSUwaS0RcUg4/FuhKRjNYDxleUTuc+MRsdAjsmiBvIClvOycqbzsnKiFvLj8/IyYsLgoxUAMkH9kOxos7LURfzA7IfMXO55MxbXqFapqWQJkkm+1rbF647uNgf86MSUdkSU5KSkhNTX/O+VXO/Pp14rtAQU/dRP5uWWE7mnNClC1ZHSojJi4hLCpvICFvOycmPG8sKj1CSUZlyQfJuEJOTkpKT0zNTk5PE3JpKG/FfCW4Qs2AkaTsYLYcJRQr8bs81KGdK0CENgB7l+1xtjewJIdvLiErbywqPTsmKSYsLjsmICFvP9rRNUPrCMQUm1l4fISLQAKBWyaeIStvLCAhKyY7JiAhPG8gKW86PCpA0nK8ZAZnVYexgfr2QZYRU5mEcsRWxpG2BCO6SORtf02nV3G3H0acKMBH+2+4hONjbyA/+XBOf8P4DIA2by48PDoiKjxvLiwsKj87LiEsKuTsPt0IHBqO4GAO/Le0rD+CqewDPS4sOyYsKm88Oy47KiIqITs8YX81f81OOX9BSUwaUkBOTrBLS0xNTit6bFoEWhZS/Nu4udPRgB/1jhcfR2RJTkpKSE1OWVEnOzs/PHVgYDhIozJ2zMQcb5x3i/7w1QBFJLBksz8jKm8dICA7bwwOf1FYQn95f3t9+FTy3A1rXWWIQFL5AtMRLIcEz1h6fX57f3x5FVhCfHp/fX92fX57f8A8zi+JVBRGYN39twsHvy930Vq6z1tknyYI2zlGsbskwmEP6bgIAjAwDufXtp6FKdNrJF6f7PSrVGWMUG8MDn/NTm1/QklGZckHybhCTk5OUN6UUQgfpEqiETbLYqR57RgDGqOWeTCOyBqW6Nb2fQ20l5o+0THuHUcRf81OXklMGlJvS81OR3/NTkt//n8XoxVLfcMn/MBSkSo8sCgRKvNLSVxNGhx+XH9eSUwaS0VcRQ4/PwaXOdB8WyruONuGYk1MTk9O7M1Ojyx8OLh1SGMZpJVAbkGV9TxWAPo/IypvDCo9OyYpJiwuOyYgIW8OOkpPTM1OQE9/zU5FTc1OTk+r3uZGOycgPSY7Nn5Zf1tJTBpLTFxCDj9pf2tJTBpLRFxSDj8/IypvDCo9O39eSUwaS0VcRQ4/PyMqbwYhLGF+Y28sKj07JikmLC47Km8/ICMmLDYtIypvPDsuISsuPStvOyo9IjxvLoZWPboSQZowENS9akz1GsACEkK+fHkVfy1+RH9GSUwaS0lcTRocflxJTBpSQUtZS1tknyYI2zlGsbskwkl/QElMGlJcTk6wS0p/TE5OsH9Sa62knvg/kEAKrmiFviI3oqj6WFhhD+m4CAIwRxF/UElMGlJsS1d/WTg4YS4/PyMqYSwgImAuPz8jKiwuH+XFmpWrs59GSHj/Ojpu");
        private static int[] order = new int[] { 49,48,11,12,48,34,39,49,12,52,41,25,54,37,23,38,47,56,50,45,50,43,22,47,43,40,43,46,28,50,35,51,39,59,49,55,39,56,56,56,58,59,43,58,46,57,48,47,49,59,52,59,58,57,54,55,58,57,59,59,60 };
        private static int key = 79;

        /// <summary>
        /// Instances carry no state, so constructing one changes nothing.
        /// </summary>
        public AppleTangle() {}

        public static byte[] Data() {
            return Obfuscator.DeObfuscate(AppleTangle.data, AppleTangle.order, AppleTangle.key);
        }
    }
}
