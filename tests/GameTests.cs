using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;
using Xunit;

public class GameTests
{
	private static readonly string atStart = Start();

	private static string Start()
	{
		new Thread(_SmallBasicProgram._Main) { IsBackground = true }.Start();
		Message("ЖЕСТОКИЯТ КОСМОС");
		Form window = Application.OpenForms[0];
		return $"{window.ClientSize.Width}x{window.ClientSize.Height} {window.Text} ship {Place("box")} galaxy {Place("portal")} dock {Place("box1")}";
	}

	[Fact]
	public void StartLaysOutLevelOne()
	{
		Assert.Equal("1366x768 ЖЕСТОКИЯТ КОСМОС  Ниво 1 ship 100,200 galaxy 1010,600 dock 1250,600", atStart);
	}

	private static Primitive Field(string name) => (Primitive)typeof(_SmallBasicProgram).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

	private static string Place(string field, int index = 0)
	{
		Primitive shape = index == 0 ? Field(field) : Primitive.GetArrayValue(Field(field), index);
		return $"{Shapes.GetLeft(shape)},{Shapes.GetTop(shape)}";
	}

	private static Form Message(string title)
	{
		for (int waited = 0; waited < 20000; waited += 50)
		{
			Form message = Application.OpenForms.Cast<Form>().Skip(1).FirstOrDefault(form => form.Text == title);
			if (message != null)
			{
				return message;
			}
			Thread.Sleep(50);
		}
		throw new TimeoutException("no message titled " + title);
	}
}
