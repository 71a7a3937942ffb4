/*
 * Wish theme that behaves like Theme_IceSnowWish, except that its reward mail uses these title and
 * content keys.
 */
namespace ETHotfix
{
	public class Theme_HalloweenWish : Theme_IceSnowWish
	{
		public const string Mail_HalloweenWishTittle = "Mail_HalloweenWishTittle";
		public const string Mail_HalloweenWishContent = "Mail_HalloweenWishContent";
		public override string MailWishTittle => Mail_HalloweenWishTittle;
		public override string MailWishContent => Mail_HalloweenWishContent;
	}
}
