/*
 * Audio categories with explicit codes: the core ones count down from 10 to 1, and the themed ones
 * start at 101.
 */
namespace ETHotfix
{
	public enum AudioType
	{
		Login = 10,
		Battle = 9,
		HeroBattle = 8,
		Other = 7,
		Shape = 6,
		Part = 5,
		Hero = 4,
		Castle = 3,
		UI = 2,
		BackGround = 1,
		Carnival = 101,
		Rally = 102,
		Food = 103,
		Market = 104,
        IceSnow = 105,
        Spring = 106,
        Halloween = 107,
		SpringOuting = 108,
		Anniversary = 109, //周年庆
	}
}
