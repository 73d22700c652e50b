using nint = System.IntPtr;
using System;

namespace Host.Internal {
	using uint8 = Byte;
	using uint16 = UInt16;
	using uint32 = UInt32;
	using uint64 = UInt64;
	using nuint = UIntPtr;
	using bool8 = SByte;
	using bool16 = Int16;
	using bool32 = Int32;
	using bool64 = Int64;

public class MessageBoxDialog : DialogBase {
	//layout constants.
	private static int messageId;
	private static int dialogWidth;
	private static int dialogHeight;
	private static int margin;
	private static int buttonWidth;
	private static int buttonHeight;
	private static int buttonSpacing;
	//layout constants (calculated)
	private static int textWidth;
	private static int textHeight;
	//members
	private string message;
	private int buttonCount;
	static MessageBoxDialog() {
		messageId = 100;
		dialogWidth = 200;
		dialogHeight = 100;
		margin = 7;
		buttonWidth = 65;
		buttonHeight = 23;
		buttonSpacing = 6;
		dialogWidth = lail(dialogWidth);
		dialogHeight = lail(dialogHeight);
		margin = lail(margin);
		buttonWidth = lail(buttonWidth);
		buttonHeight = lail(buttonHeight);
		buttonSpacing = lail(buttonSpacing);
		textWidth = dialogWidth - margin * 2;
		textHeight = dialogHeight - margin * 3 - buttonHeight - 3;
	}
	private MessageBoxDialog(string message, string titleOrNull) :
		base(dialogWidth, dialogHeight, titleOrNull, false, 0u) {
		this.message = message;
	}
	private void AddMessage(string message) {
		lain(messageId, margin, margin, textWidth, textHeight, message, CreateOptions.tjlr);
	}
	private void AddButton(int id, string text, bool isDefault = false) {
		laio(id, 0, 0, buttonWidth, buttonHeight, text, isDefault, true, CreateOptions.tjlr);
		buttonCount++;
	}
	public static void ShowInfo(nint hwndOwner, string message, string titleOrNull = null) {
		using (ActivationContext context = new ActivationContext()) {
			MessageBoxDialog c = new MessageBoxDialog(message, titleOrNull);
			c.AddMessage(message);
			c.AddButton(1, "&OK");
			c.lajb(hwndOwner);
		}
	}
	public static void ShowInfo(string message, string titleOrNull = null) {
		ShowInfo(nint.Zero, message, titleOrNull);
	}
	public static int ShowQuestion(nint hwndOwner, string message, string titleOrNull = null) {
		using (ActivationContext context = new ActivationContext()) {
			MessageBoxDialog c = new MessageBoxDialog(message, titleOrNull);
			c.AddMessage(message);
			c.AddButton(6, "&Yes");
			c.AddButton(7, "&No");
			return c.lajb(hwndOwner);
		}
	}
	public static int ShowQuestion(string message, string titleOrNull = null) {
		return ShowQuestion(nint.Zero, message, titleOrNull);
	}
	protected override void CalculateSize(nint hwnd, int clientWidth, int clientHeight, ref int dlgWidth, ref int dlgHeight) {
		//calc optimal width:
		//	start with the text width,
		//	if the text height exceeds its limit, width += 100 & repeat,
		//	until we fit or reach maximum width (also recalc height).
		int width = textWidth;
		int minDlgWidth = 0;
		if (buttonCount > 0) {//calc minimal width to fit all buttons:
			minDlgWidth = buttonCount * buttonWidth + (buttonCount - 1)/*separations between buttons*/ * buttonSpacing;//buttons
			minDlgWidth += margin * 2;//dialog width
			if (width < minDlgWidth) {
				width = minDlgWidth;
			}
		}
		int maxWidth = clientWidth - 100;
		//
		nint hDc = NativeMethods.GetDC(hwnd);
		NativeMethods.NativeRect size = default(NativeMethods.NativeRect);
		size.Right = width;
		while (true) {
			NativeMethods.DrawText(hDc, message, message.Length, ref size, 0x0410u/*DT_CALCRECT | DT_WORDBREAK*/);
			size.Bottom = lail(size.Bottom);
			if (size.Bottom <= textHeight) {
				break;
			}
			width += 100;
			if (width > maxWidth) {
				break;
			}
			size.Right = width;
		}
		NativeMethods.ReleaseDC(hwnd, hDc);
		int maxHeight = clientHeight - (dialogHeight - textHeight);
		if (size.Bottom > maxHeight) {
			size.Bottom = maxHeight;
		}
		dlgWidth = size.Right + dialogWidth - textWidth;
		if (dlgWidth < minDlgWidth) {
			dlgWidth = minDlgWidth;
		}
		dlgHeight = size.Bottom + dialogHeight - textHeight;
		//message: 
		nint frameElement;
		frameElement = laiw(messageId);
		DrawingHelper.SetWindowBounds(frameElement, margin, margin, size.Right, size.Bottom, false);
		//buttons:
		if (buttonCount > 0) {
			int xButton = (dlgWidth - minDlgWidth)/2 + margin;
			int yButton = dlgHeight - margin - buttonHeight - 3;
			//
			for (int i = 0; i < lait(); i++) {
				DialogItem btn = laiu(i);
				if (btn.qsrb != ControlClass.bnte) {
					continue;
				}
				frameElement = laiw(btn.mqnr);
				DrawingHelper.SetWindowBounds(frameElement, xButton, yButton, buttonWidth, buttonHeight, false);
				//Next X:
				xButton += buttonWidth + buttonSpacing;
			}
		}
	}
	protected override void OnShown() {
	}
}
}
