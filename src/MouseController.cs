/*
 * Performs one HID feature-report exchange with the device and sorts a key's stored assignment
 * into a type code.
 */
using System;
using System.Threading;
using System.Windows;
using System.Management;

namespace ObvoTra
{
	public static class MouseController
	{
		public static int i_send_command(IntPtr handle, byte[] data_in, byte[] data_out, int len, int delay)
		{
			byte[] status = new byte[200];
			int attempts = 0;
			while (true)
			{
				status[0] = 0;
				// Byte 0 is the report ID, forced to 0. len is used for all three buffers and must
				// fit each one, and status holds 200 bytes. The loop waits until bit 7 (128) of
				// byte 1 is clear, with at most 21 reads 4 ms apart; otherwise it returns 0
				// without writing.
				if (Win32.HidD_GetFeature(handle, ref status[0], len) && (status[1] & 128) == 0)
				{
					break;
				}
				attempts++;
				if (attempts > 20)
				{
					return 0;
				}
				Thread.Sleep(4);
			}
			if (delay > 4)
			{
				Thread.Sleep(1);
			}
			data_in[0] = 0;
			Win32.HidD_SetFeature(handle, ref data_in[0], len);
			if (delay > 0)
			{
				Thread.Sleep(delay);
			}
			attempts = 0;
			while (true)
			{
				data_out[0] = 0;
				// The reply is accepted once bit 6 (64) of byte 1 is set, with up to 201 reads 4
				// ms apart before returning 0. Byte 1 is then masked to its low six bits.
				if (Win32.HidD_GetFeature(handle, ref data_out[0], len) && (data_out[1] & 64) == 64)
				{
					break;
				}
				attempts++;
				if (attempts > 200)
				{
					return 0;
				}
				Thread.Sleep(4);
			}
			data_out[1] = (byte)(data_out[1] & 63);
			if (delay > 4)
			{
				Thread.Sleep(1);
			}
			return 1;
		}

		public static void KeepKeyAddress(int key, int profilevalue)
		{
			Native.keyaddress[key].Macroindex[profilevalue] = 255;
			// Each profile has an 8-byte record, and its first four bytes decide the type. For
			// example, bytes 0,0,1,32 give type 2 and address 65536 + 8192 = 73728, so the index
			// is 73728 / 4096 = 18. Macroindex stays 255 for every other type.
			int offset = profilevalue * 8;
			byte first = Native.keyaddress[key].DataBuf[offset];
			byte second = Native.keyaddress[key].DataBuf[offset + 1];
			byte third = Native.keyaddress[key].DataBuf[offset + 2];
			byte fourth = Native.keyaddress[key].DataBuf[offset + 3];
			if (first == 255)
			{
				Native.keyaddress[key].ismacro[profilevalue] = 0;
				return;
			}
			if (first == 132 || first == 133 || first == 134)
			{
				Native.keyaddress[key].ismacro[profilevalue] = 1;
				return;
			}
			if (first == 0 && second == 0)
			{
				if (third == 7 && fourth >= 240)
				{
					Native.keyaddress[key].ismacro[profilevalue] = 4;
					return;
				}
				Native.keyaddress[key].ismacro[profilevalue] = 2;
				uint address = (uint)(third << 16) + ((uint)fourth << 8);
				Native.keyaddress[key].Macroindex[profilevalue] = (byte)(address / 4096U);
				return;
			}
			else
			{
				Native.keyaddress[key].ismacro[profilevalue] = 0;
			}
		}
	}
}
