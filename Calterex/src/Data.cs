/*
 * Defines plain data holders, each a set of public fields, and every class except ArgShopSell
 * offers Reset to put its fields back to defaults. Reset mostly sets numbers to 0, flags to false
 * and references to null, with a few exceptions noted on the classes. Some classes add Clone, and
 * how deep the copy goes differs. Value fields are always copied, but ArgShop shares its lists
 * with the clone. The avatar, stamp and present classes copy their arrays into new ones.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

using calterex;



namespace Calterex
{
	//  ArgVersion
	public class ArgVersion
	{
		public int		change;
		public string	url;
		/// <summary>
		/// filecnt is stored beside the filename array, but nothing here keeps the two in step, so
		/// code reading names should not assume filename has filecnt entries.
		/// </summary>
		public int		filecnt;
		public string[]	filename;
		public int		version;

		/// <summary>
		/// Clears every field; filename becomes null rather than an empty array.
		/// </summary>
		public void Reset()
		{
			change = 0;
			url = null;
			filecnt = 0;
			filename = null;
			version = 0;
		}
	}
	
	
	//  ArgUser
	public class ArgUser
	{
		public string	name;
		public int		icon;
		
		public void Reset()
		{
			name = null;
			// icon resets to -1 rather than 0, so a reset record can be told apart from one
			// holding icon 0.
			icon = -1;
		}
	}
	
	
	//  ArgLogin
	public class ArgLogin
	{
		public bool		invalid;
		public int		login;
		public int		present;
		public int		renzoku;
		public int		tusan;
		public int		todaykind;
		public int		todayid;
		public int		todaycnt;
		public int		tmrrwkind;
		public int		tmrrwid;
		public int		tmrrwcnt;
		
		public void Reset()
		{
			invalid = false;
			login = 0;
			present = 0;
			renzoku = 0;
			tusan = 0;
			todaykind = 0;
			todayid = 0;
			todaycnt = 0;
			tmrrwkind = 0;
			tmrrwid = 0;
			tmrrwcnt = 0;
		}
		/// <summary>
		/// Every field is a bool or an int, so the copy is fully independent of the original.
		/// </summary>
		public ArgLogin Clone()
		{
			ArgLogin	arg = new ArgLogin();
			
			arg.invalid = invalid;
			arg.login = login;
			arg.present = present;
			arg.renzoku = renzoku;
			arg.tusan = tusan;
			arg.todaykind = todaykind;
			arg.todayid = todayid;
			arg.todaycnt = todaycnt;
			arg.tmrrwkind = tmrrwkind;
			arg.tmrrwid = tmrrwid;
			arg.tmrrwcnt = tmrrwcnt;
			
			return arg;
		}
	}
	
	//  ArgTopData
	public class ArgTopData
	{
		public int		coin;
		public int		present;
		public int		kabu;
		public int		eiyou;
		public int		ownitem1;
		public int		ownitem2;
		public int		ownitem3;
		public int		ownavtI;
		public int		ownavt1;
		public int		ownavt2;
		public int		ownavt3;
		public int		btlrank;
		public int		btlpoint;
		public int		btlwin;

		/// <summary>
		/// Every counter returns to 0; this class has no Clone, so a snapshot has to be taken field
		/// by field.
		/// </summary>
		public void Reset()
		{
			coin = 0;
			present = 0;
			kabu = 0;
			eiyou = 0;
			ownitem1 = 0;
			ownitem2 = 0;
			ownitem3 = 0;
			ownavtI = 0;
			ownavt1 = 0;
			ownavt2 = 0;
			ownavt3 = 0;
			btlrank = 0;
			btlpoint = 0;
			btlwin = 0;
		}
	}
	
	//  ArgScore
	public class ArgScore
	{
		public int		hiscore;
		public int		avgscore;
		public int		level;
		public int		rensa;
		public int		syoumetu;
		public int		eiyouvalue;
		public int		eiyoustock;
		public int		midorikabu;
		public int		item1;
		public int		item2;
		public int		item3;
		
		public void Reset()
		{
			hiscore = 0;
			avgscore = 0;
			level = 0;
			rensa = 0;
			syoumetu = 0;
			eiyouvalue = 0;
			eiyoustock = 0;
			midorikabu = 0;
			item1 = 0;
			item2 = 0;
			item3 = 0;
		}
	}
	
	//  ArgPlay
	public class ArgPlay
	{
		public int		coin;
		public int		eiyouvalue;
		public int		hiscore;
		public int		average;
		public int		rank;
		public int		midorikabu;
		public int		eiyoustock;
		public int		item1;
		public int		item2;
		public int		item3;
		public int		avatarI;
		public int		avatar1;
		public int		avatar2;
		public int		avatar3;
		public int		scorehosei;
		
		public void Reset()
		{
			coin = 0;
			eiyouvalue = 0;
			hiscore = 0;
			average = 0;
			rank = 0;
			midorikabu = 0;
			eiyoustock = 0;
			item1 = 0;
			item2 = 0;
			item3 = 0;
			avatarI = 0;
			avatar1 = 0;
			avatar2 = 0;
			avatar3 = 0;
			// scorehosei is the one field that does not reset to 0; its default is 100.
			scorehosei = 100;
		}
	}
	
	//  ArgContinue
	public class ArgContinue
	{
		public int		itemM;
		
		public void Reset()
		{
			itemM = 0;
		}
	}

	//  ArgRanking
	public class ArgRanking
	{
		public int						mode;
		
		/// <summary>
		/// Both are created by field initializers, so a new ArgRanking always starts with a
		/// non-null myrank and an empty list.
		/// </summary>
		public Ranker					myrank = new Ranker();
		public List<Ranker>				rankers = new List<Ranker>();
		
		/// <summary>
		/// Reset changes the existing myrank and clears the existing list instead of replacing
		/// them, so any other holder of those objects sees the reset too. Name becomes an empty
		/// string, not null.
		/// </summary>
		public void Reset()
		{
			this.mode = 0;
			this.myrank.Rank  = 0;
			this.myrank.Name  = "";
			this.myrank.Icon  = 0;
			this.myrank.Score = 0;
			this.rankers.Clear();
		}
	}
	
	//  ArgUserInfo
	public class ArgUserInfo
	{
		public string	name;
		public int		userid;
		public int		avtIc;
		public int		avt1;
		public int		avt2;
		public int		avt3;
		
		public void Reset()
		{
			name = null;
			userid = 0;
			avtIc = 0;
			avt1 = 0;
			avt2 = 0;
			avt3 = 0;
		}
	}
	
	//  ArgMatching
	public class ArgMatching
	{
		public bool		ismatch;
		public bool		empty;
		public int		ready;
		public int		details;
		public int		matchid;
		public int		ownpoint;
		public int		ownrank;
		public int		ownwin;
		public int		ownavtSt;
		public int		ownitemT;
		public int		ownitem1;
		public int		ownitem2;
		public int		ownitem3;
		public string	oppname;
		public int		opppoint;
		public int		opprank;
		public int		oppwin;
		public int		oppavtIc;
		public int		oppavt1;
		public int		oppavt2;
		public int		oppavt3;
		public int		oppavtSt;
		public int		bonusK;
		public int		bonusR;
		
		/// <summary>
		/// Puts every own, opponent and bonus field back to false, 0 or null; oppname is the only
		/// reference field.
		/// </summary>
		public void Reset()
		{
			ismatch = false;
			empty = false;
			ready = 0;
			details = 0;
			matchid = 0;
			ownpoint = 0;
			ownrank = 0;
			ownwin = 0;
			ownavtSt = 0;
			ownitemT = 0;
			ownitem1 = 0;
			ownitem2 = 0;
			ownitem3 = 0;
			oppname = null;
			opppoint = 0;
			opprank = 0;
			oppwin = 0;
			oppavt1 = 0;
			oppavt2 = 0;
			oppavt3 = 0;
			oppavtIc = 0;
			oppavtSt = 0;
			bonusK = 0;
			bonusR = 0;
		}
	}
	
	/// <summary>
	/// Internal to the assembly, unlike the public classes around it, and with no Clone.
	/// </summary>
	internal class ArgBattleIN
	{
		public int		matchid;
		public int		round;
		public int		score;
		public int		delcount;
		public int		rensa;
		public int		useitem1;
		public int		useitem2;
		public int		useitem3;
		public int		gameover;
		
		public void Reset()
		{
			matchid = 0;
			round = 0;
			score = 0;
			delcount = 0;
			rensa = 0;
			useitem1 = 0;
			useitem2 = 0;
			useitem3 = 0;
			gameover = 0;
		}
	}
	
	//  ArgBattle
	public class ArgBattle
	{
		public int		response;
		public int		result;
		public int		details;
		public int		bonus;
		public int		ownstart;
		public int		ownadd;
		public int		ownscore;
		public int		oppstart;
		public int		oppadd;
		public int		oppscore;
		public int		ownitem1;
		public int		ownitem2;
		public int		ownitem3;
		
		/// <summary>
		/// Every field, from response to the item counts, returns to 0.
		/// </summary>
		public void Reset()
		{
			response = 0;
			result = 0;
			details = 0;
			bonus = 0;
			ownstart = 0;
			ownadd = 0;
			ownscore = 0;
			oppstart = 0;
			oppadd = 0;
			oppscore = 0;
			ownitem1 = 0;
			ownitem2 = 0;
			ownitem3 = 0;
		}
	}
	
	//  ArgShop
	public class ArgShopSell
	{
		/// <summary>
		/// Has no Reset and no Clone; each instance is one entry inside one of the ArgShop sell
		/// lists.
		/// </summary>
		public int		id;
		public int		cnt;
		public int		price;
	}
	
	public class ArgShop
	{
		public int						coin;
		public int						itemM;
		public int						itemT;
		public int						item1;
		public int						item2;
		public int						item3;
		/// <summary>
		/// The five lists are null after Reset until something assigns them.
		/// </summary>
		public List<ArgShopSell>		sellM;
		public List<ArgShopSell>		sellT;
		public List<ArgShopSell>		sell1;
		public List<ArgShopSell>		sell2;
		public List<ArgShopSell>		sell3;
		
		public void Reset()
		{
			coin = 0;
			itemM = 0;
			itemT = 0;
			item1 = 0;
			item2 = 0;
			item3 = 0;
			sellM = null;
			sellT = null;
			sell1 = null;
			sell2 = null;
			sell3 = null;
		}
		
		/// <summary>
		/// Counts are copied by value, but the five lists are copied by reference, so the clone and
		/// the original share the same List objects and the same ArgShopSell entries.
		/// </summary>
		public ArgShop Clone()
		{
			var argsell = new ArgShop();
			
			argsell.coin = this.coin;
			argsell.itemM = this.itemM;
			argsell.itemT = this.itemT;
			argsell.item1 = this.item1;
			argsell.item2 = this.item2;
			argsell.item3 = this.item3;
			argsell.sellM = this.sellM;
			argsell.sellT = this.sellT;
			argsell.sell1 = this.sell1;
			argsell.sell2 = this.sell2;
			argsell.sell3 = this.sell3;
			
			return argsell;
		}
	}
	
	//  ArgBuy
	public class ArgBuy
	{
		public int		result;
		public int		shopid;
		public int		coin;
		public int		itemM;
		public int		itemT;
		public int		item1;
		public int		item2;
		public int		item3;
		
		public void Reset()
		{
			// result resets to -1 rather than 0, so a reset record can be told apart from one
			// holding result 0.
			result = -1;
			shopid = 0;
			coin = 0;
			itemM = 0;
			itemT = 0;
			item1 = 0;
			item2 = 0;
			item3 = 0;
		}
	}
	
	//  ArgMyData
	public class ArgMyData
	{
		public int		coin;
		public int		rensa;
		public int		syoumetu;
		public int		maxlevel;
		public int		hiscore;
		public int		average;
		public int		win;
		public int		lose;
		public int		draw;
		public int		seqwin;
		public int		seqlose;
		public int		avtIc;
		public int		avt1;
		public int		avt2;
		public int		avt3;
		
		public void Reset()
		{
			coin = 0;
			rensa = 0;
			syoumetu = 0;
			maxlevel = 0;
			hiscore = 0;
			average = 0;
			win = 0;
			lose = 0;
			draw = 0;
			seqwin = 0;
			seqlose = 0;
			avtIc = 0;
			avt1 = 0;
			avt2 = 0;
			avt3 = 0;
		}
		
		/// <summary>
		/// All fields are ints, so the copy shares nothing with the original.
		/// </summary>
		public ArgMyData Clone()
		{
			var argdat = new ArgMyData();
			
			argdat.coin = this.coin;
			argdat.rensa = this.rensa;
			argdat.syoumetu = this.syoumetu;
			argdat.maxlevel = this.maxlevel;
			argdat.hiscore = this.hiscore;
			argdat.average = this.average;
			argdat.win = this.win;
			argdat.lose = this.lose;
			argdat.draw = this.draw;
			argdat.seqwin = this.seqwin;
			argdat.seqlose = this.seqlose;
			argdat.avtIc = this.avtIc;
			argdat.avt1 = this.avt1;
			argdat.avt2 = this.avt2;
			argdat.avt3 = this.avt3;
			
			return argdat;
		}
	}
	
	//  ArgEventList
	public class ArgEventList
	{
		/// <summary>
		/// The fields form two groups by prefix, wk and mt, each with its own id, start, end, item
		/// and rank fields; the mt group has three target and three item fields.
		/// </summary>
		public int		wkeventid;
		public int		wktarget;
		public int		wkstart;
		public int		wkend;
		public int		wkitemkind;
		public int		wkitemid;
		public int		wkitemseries;
		public int		wkrank;
		public int		wkscore;
		public int		mteventid;
		public int		mttarget1;
		public int		mttarget2;
		public int		mttarget3;
		public int		mtstart;
		public int		mtend;
		public int		mtitemkind;
		public int		mtitemid;
		public int		mtitemseries;
		public int		mtitem1;
		public int		mtitem2;
		public int		mtitem3;
		public int		mtrank;
		public int		mtscore;
		
		public void Reset()
		{
			wkeventid = 0;
			wktarget = 0;
			wkstart = 0;
			wkend = 0;
			wkitemkind = 0;
			wkitemid = 0;
			wkitemseries = 0;
			wkrank = 0;
			wkscore = 0;
			mteventid = 0;
			mttarget1 = 0;
			mttarget2 = 0;
			mttarget3 = 0;
			mtstart = 0;
			mtend = 0;
			mtitemkind = 0;
			mtitemid = 0;
			mtitemseries = 0;
			mtitem1 = 0;
			mtitem2 = 0;
			mtitem3 = 0;
			mtrank = 0;
			mtscore = 0;
		}
	}
	
	//  ArgEventHistory
	public class ArgEventHistory
	{
		public int		mode;
		/// <summary>
		/// count sits beside five parallel arrays in which index i describes one entry; nothing
		/// here checks the array lengths against count.
		/// </summary>
		public int		count;
		public int[]	eventid;
		public int[]	eventrank;
		public int[]	eventrankin;
		public int[]	starttime;
		public int[]	endtime;
		
		public void Reset()
		{
			mode = 0;
			count = 0;
			eventid = null;
			eventrank = null;
			eventrankin = null;
			starttime = null;
			endtime = null;
		}
	}
	
	//  ArgAvatarList
	public class ArgAvatarList
	{
		public int[]		icon;
		public int[]		avatar1;
		public int[]		avatar2;
		public int[]		avatar3;
		public int			ownavtI;
		public int			ownavt1;
		public int			ownavt2;
		public int			ownavt3;
		
		/// <summary>
		/// The four arrays become null while the owned values go to 0.
		/// </summary>
		public void Reset()
		{
			icon = null;
			avatar1 = null;
			avatar2 = null;
			avatar3 = null;
			ownavtI = 0;
			ownavt1 = 0;
			ownavt2 = 0;
			ownavt3 = 0;
		}

		/// <summary>
		/// Each array is copied element by element into a new array of its own length, so the clone
		/// can be changed without touching the original. All four arrays must be non-null, which is
		/// not true straight after Reset.
		/// </summary>
		public ArgAvatarList Clone()
		{
			var head = new ArgAvatarList();

			head.icon = new int[this.icon.Length];
			for( int i = 0; i < this.icon.Length; i++ ) 
				head.icon[i] = this.icon[i];
				
			head.avatar1 = new int[this.avatar1.Length];
			for( int i = 0; i < this.avatar1.Length; i++ ) 
				head.avatar1[i] = this.avatar1[i];

			head.avatar2 = new int[this.avatar2.Length];
			for( int i = 0; i < this.avatar2.Length; i++ ) 
				head.avatar2[i] = this.avatar2[i];

			head.avatar3 = new int[this.avatar3.Length];
			for( int i = 0; i < this.avatar3.Length; i++ ) 
				head.avatar3[i] = this.avatar3[i];
				
			head.ownavtI = this.ownavtI;
			head.ownavt1 = this.ownavt1;
			head.ownavt2 = this.ownavt2;
			head.ownavt3 = this.ownavt3;
			
			return head;
		}
	}
	//  ArgStampList
	public class ArgStampList
	{
		public int[]		stamp1;
		public int[]		stamp2;
		
		public int			ownstp1a;
		public int			ownstp1b;
		public int			ownstp1c;
		public int			ownstp2a;
		public int			ownstp2b;
		public int			ownstp2c;
		
		/// <summary>
		/// Both stamp arrays become null, so Clone cannot be called until they are assigned again.
		/// </summary>
		public void Reset()
		{
			stamp1 = null;
			stamp2 = null;
			
			ownstp1a = 0;
			ownstp1b = 0;
			ownstp1c = 0;
			ownstp2a = 0;
			ownstp2b = 0;
			ownstp2c = 0;
		}
		
		public ArgStampList Clone()
		{
			var stamp = new ArgStampList();
			
			// Uses the same copy as ArgAvatarList.Clone: both stamp arrays are duplicated at their
			// own length and must be non-null.
			stamp.stamp1 = new int[this.stamp1.Length];
			for( int i = 0; i < this.stamp1.Length; i++ )
				stamp.stamp1[i] = this.stamp1[i];

			stamp.stamp2 = new int[this.stamp2.Length];
			for( int i = 0; i < this.stamp2.Length; i++ )
				stamp.stamp2[i] = this.stamp2[i];
				
			stamp.ownstp1a = this.ownstp1a;
			stamp.ownstp1b = this.ownstp1b;
			stamp.ownstp1c = this.ownstp1c;
			stamp.ownstp2a = this.ownstp2a;
			stamp.ownstp2b = this.ownstp2b;
			stamp.ownstp2c = this.ownstp2c;
			
			return stamp;
		}
	}
	
	//  ArgPresentList
	public class ArgPresentList
	{
		public int		count;
		/// <summary>
		/// count and these eight arrays describe the same entries by index.
		/// </summary>
		public int[]	presentid;
		public int[]	presentkind;
		public int[]	eventid;
		public int[]	itemkind;
		public int[]	itemid;
		public int[]	itemseries;
		public int[]	itemcount;
		public int[]	limittime;
		
		public void Reset()
		{
			count = 0;
			presentid = null;
			presentkind = null;
			eventid = null;
			itemkind = null;
			itemid = null;
			itemseries = null;
			itemcount = null;
			limittime = null;
		}
		
		/// <summary>
		/// Copies exactly count entries of each array, so the clone's arrays have length count even
		/// when the source arrays are longer. For example, count 3 with arrays of length 10 gives
		/// eight new arrays of length 3. Every array must be non-null and hold at least count
		/// entries, even when count is 0.
		/// </summary>
		public ArgPresentList Clone()
		{
			var arg = new ArgPresentList();
			
			arg.count = this.count;
			arg.presentid   = new int[this.count];
			Array.Copy( this.presentid,   0, arg.presentid,   0, this.count );
			arg.presentkind = new int[this.count];
			Array.Copy( this.presentkind, 0, arg.presentkind, 0, this.count );
			arg.eventid     = new int[this.count];
			Array.Copy( this.eventid,     0, arg.eventid,     0, this.count );
			arg.itemkind    = new int[this.count];
			Array.Copy( this.itemkind,    0, arg.itemkind,    0, this.count );
			arg.itemid      = new int[this.count];
			Array.Copy( this.itemid,      0, arg.itemid,      0, this.count );
			arg.itemseries  = new int[this.count];
			Array.Copy( this.itemseries,  0, arg.itemseries,  0, this.count );
			arg.itemcount   = new int[this.count];
			Array.Copy( this.itemcount,   0, arg.itemcount,   0, this.count );
			arg.limittime   = new int[this.count];
			Array.Copy( this.limittime,   0, arg.limittime,   0, this.count );
			
			return arg;
		}
	}
	
	//  ArgPresentReceive
	public class ArgPresentReceive
	{
		public int		receive;
		public int		count;
		public int[]	result;
		public int[]	presentid;
		public int[]	itemkind;
		public int[]	itemid;
		public int[]	itemcount;
		
		public void Reset()
		{
			receive = 0;
			count = 0;
			result = null;
			presentid = null;
			itemkind = null;
			itemid = null;
			itemcount = null;
		}
		
		/// <summary>
		/// Works like ArgPresentList.Clone for its five arrays: each is cut to count entries and
		/// must be non-null with at least count entries, while receive and count are copied as
		/// values.
		/// </summary>
		public ArgPresentReceive Clone()
		{
			var arg = new ArgPresentReceive();
			
			arg.receive = this.receive;
			arg.count = this.count;
			arg.result = new int[this.count];
			Array.Copy( this.result, 0, arg.result, 0, this.count );
			arg.presentid = new int[this.count];
			Array.Copy( this.presentid, 0, arg.presentid, 0, this.count );
			arg.itemkind = new int[this.count];
			Array.Copy( this.itemkind, 0, arg.itemkind, 0, this.count );
			arg.itemid = new int[this.count];
			Array.Copy( this.itemid, 0, arg.itemid, 0, this.count );
			arg.itemcount = new int[this.count];
			Array.Copy( this.itemcount, 0, arg.itemcount, 0, this.count );
			
			return arg;
		}
	}
	
	//  ArgInfomation
	public class ArgInfomation
	{
		/// <summary>
		/// count and the time and text arrays describe the same entries by index, and Reset nulls
		/// both arrays.
		/// </summary>
		public int		count;
		public string[]	time;
		public string[]	text;
		
		public void Reset()
		{
			count = 0;
			time = null;
			text = null;
		}
	}
	
	//  ArgDatalink
	public class ArgDatalink
	{
		public string	text;
		
		public void Reset()
		{
			text = null;
		}
	}
	
	//  ArgDatalinking
	public class ArgDatalinking
	{
		public string	userid;
		public string	username;
		public string	password;
		public bool		typomiss;
		
		/// <summary>
		/// All three strings become null and typomiss goes back to false.
		/// </summary>
		public void Reset()
		{
			userid = null;
			username = null;
			password = null;
			typomiss = false;
		}
	}
	
	//  ArgLinkCheck
	public class ArgLinkCheck
	{
		public string	userid;
		public string	password;
		public string	text;
		
		public void Reset()
		{
			userid = null;
			password = null;
			text = null;
		}
	}
	
	/// <summary>
	/// Internal to the assembly like ArgBattleIN; it holds three strings, and Reset nulls all of
	/// them.
	/// </summary>
	internal class ArgInAppBillingIN
	{
		public string	sku;
		public string	signeddata;
		public string	signature;
		
		public void Reset()
		{
			sku = null;
			signeddata = null;
			signature = null;
		}
	}
	
	//  ArgInAppBilling
	public class ArgInAppBilling
	{
		public int		result;
		public int		coin;
		
		/// <summary>
		/// result resets to 0 here, unlike ArgBuy, whose result resets to -1.
		/// </summary>
		public void Reset()
		{
			result = 0;
			coin = 0;
		}
	}
}
