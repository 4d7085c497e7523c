using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The tutorials and tips shown to the player after the rounds, while Active.
/// </summary>
public class PlayerTutorials
{
	public bool Active;

	/// <summary>
	/// One a round, in order, each once; the tips come at random when no tutorial is left.
	/// </summary>
	public List<HelpAdvice> Tutorials = new List<HelpAdvice>();
	public List<HelpAdvice> Tips = new List<HelpAdvice>();

	private int nextTutorial;

	private static readonly string[] TutorialTexts =
	{
		"拖动地图可以移动视野, 鼠标滚轮或 Page Up/Page Down 可以缩放.\n点击你的省份可以在右边看到它的详情.",
		"点击有你的军团的省份来选择它, 再点击另一个省份下达移动命令.\n军团每回合沿着路线前进一个省份.",
		"在菜单的\"生产\"中建造部队. 建好的部队可以放置在你的省份上.\n别忘了在\"工业\"中给生产分配足够的工业点数.",
		"在菜单的\"研究\"中研究新技术: 它们解锁新的部队并改善你的经济和军队.",
		"在菜单的\"外交\"中和其他国家签订合同或者宣战.\n上面的\"外交\"按钮按关系给地图着色.",
	};

	private static readonly string[] TipTexts =
	{
		"\"经济\"按钮显示各省份的资源.",
		"补给不足会削弱你的军队. 在\"工业\"中检查你的军队需要多少补给.",
		"在省份中建设民用建筑, 工业, 材料或者要塞, 让它更强.",
		"在\"市场\"上可以用多余的资源换取你缺少的资源.",
		"\"战略指令\"让你的军团自动保护边界和海岸.",
	};

	/// <summary>
	/// A new game's tutorials; what the player hid in an earlier game stays hidden.
	/// </summary>
	public PlayerTutorials(PlayerTutorials earlier)
	{
		if (earlier != null)
		{
			this.Tutorials = earlier.Tutorials;
			this.Tips = earlier.Tips;
			return;
		}
		for (int i = 0; i < TutorialTexts.Length; i++)
		{
			this.Tutorials.Add(new HelpAdvice { Title = "教程 " + (i + 1) + "/" + TutorialTexts.Length, Text = TutorialTexts[i] });
		}
		foreach (string text in TipTexts)
		{
			this.Tips.Add(new HelpAdvice { Title = "提示", Text = text });
		}
	}

	public void ShowTips()
	{
		if (!this.Active || this.Tutorials.FindIndex(this.nextTutorial, t => !t.Hide) >= 0)
		{
			return;
		}
		List<HelpAdvice> tips = this.Tips.FindAll(t => !t.Hide);
		if (tips.Count > 0)
		{
			HelpAdvice tip = tips[Random.Range(0, tips.Count)];
			Can_Popups_Code.CreatePopupAdvice(tip, tip.Title);
		}
	}

	public void ShowTutorials()
	{
		while (this.nextTutorial < this.Tutorials.Count && this.Tutorials[this.nextTutorial].Hide)
		{
			this.nextTutorial++;
		}
		if (this.Active && this.nextTutorial < this.Tutorials.Count)
		{
			HelpAdvice tutorial = this.Tutorials[this.nextTutorial++];
			Can_Popups_Code.CreatePopupAdvice(tutorial, tutorial.Title);
		}
	}

	/// <summary>
	/// Whether the tutorials are on, the next one and which tutorials and tips are hidden ('1' each, in order), for the savegame.
	/// </summary>
	public XmlElement GetXMLElement(XmlDocument document)
	{
		XmlElement element = document.CreateElement("tutorials");
		element.SetAttribute("active", this.Active.ToString());
		element.SetAttribute("next", this.nextTutorial.ToString());
		element.SetAttribute("hidden", string.Concat(this.Tutorials.ConvertAll(t => t.Hide ? '1' : '0')) + string.Concat(this.Tips.ConvertAll(t => t.Hide ? '1' : '0')));
		return element;
	}

	public void ParseFromXML(XmlElement element)
	{
		this.Active = bool.Parse(element.GetAttribute("active"));
		this.nextTutorial = int.Parse(element.GetAttribute("next"));
		List<HelpAdvice> all = new List<HelpAdvice>(this.Tutorials);
		all.AddRange(this.Tips);
		for (int i = 0; i < all.Count; i++)
		{
			all[i].Hide = element.GetAttribute("hidden")[i] == '1';
		}
	}
}
