/*
 * Streams a firmware image, loaded from a bank-specific file, to non-volatile memory through
 * Prinodex one 64-byte page at a time, each page being two 32-byte half pages. evt_PAGE_WRITTEN
 * sends each next page until the page counter runs out. evt_ROW_ERASED steps through row erases 64
 * bytes apart and can finish with a single test block write, whose completion is also reported
 * through evt_PAGE_WRITTEN. The shared address, current_index and counters carry progress between
 * these callbacks, so load_firmware must run before writeFirmware.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public class firmware : Mode {

	public pinballController game;

	public byte[] firmware_data;
	public byte[] firmware_data_padded;
	public byte[] row_data;

	public int firmware_size = 0;				// Holds the firmware file size
	public int firmware_remaining_rows = 0;
	public int firmware_remaining_pages = 0;
	public int address = 0;

	public int current_index = 0;

	public bool firmware_erasing = false;
	public bool firmware_updating = false;
	public bool waiting_to_send_data = false;

	public firmware(pinballController game) : base(game, 99999, "firmware", "system")
	{
		this.game = game;

		firmware_erasing = false;
		current_index = 0;

		firmware_updating = false;
		waiting_to_send_data = false;

		row_data = new byte[32];
	}

	public bool sw_target_4_active() {
		return true;
	}

    /// <summary>
    /// Copies up to 32 bytes of data, zero-filling the rest and ignoring anything past 32, then
    /// sends that same block as both half pages of the page at addr. The address field is updated
    /// too, so a following PAGE_WRITTEN event continues from it.
    /// </summary>
    public void writeData(int addr, params byte[] data)
    {
		List<byte> bytearray = new List<byte>();

		int num_data_bytes = data.Length;

		for (var i = 0; i < 32; i++)
		{
			bytearray.Add(0x00);
			
			if(i < num_data_bytes)
			{
				bytearray[i] = data[i];
			}
		}

		byte[] padded_data = bytearray.ToArray();

		address = addr;
		Prinodex.setNVMaddress(address);
		Prinodex.writeHalfPage(padded_data);
		Prinodex.writeHalfPage(padded_data);
	}

    public void writeFirmware() {

		// A transfer already in progress is left alone, since a second start would reset
		// current_index and address mid-stream.
		if(firmware_updating) {
			return;
		}

		if(!firmware_updating) {
			firmware_updating = true;
		}

		List<byte> bytearray = new List<byte>();

		// Pages sent are 1 plus firmware_remaining_pages, which is size/64 + 2. For example, 100
		// bytes gives 3 pages and 192 bytes read, inside the 1124-byte buffer; the 0xFF fill
		// covers the tail beyond the image.
		for (var i = 0; i < firmware_size + 1024; i++)
		{
			bytearray.Add(0xFF);
		}

		for (var i = 0; i < firmware_size; i++)
		{
			bytearray[i] = firmware_data[i];
		}

		firmware_data_padded = bytearray.ToArray();

		address = 0x20000;
		current_index = 0;
		firmware_remaining_pages = (firmware_size / 64) + 1;

		Prinodex.setNVMaddress(address);
		Prinodex.writeHalfPage(getNextPage());
		Prinodex.writeHalfPage(getNextPage());
	}

    /// <summary>
    /// Runs after each page write completes: while pages remain, it moves 64 bytes ahead and sends
    /// the next two half pages. Otherwise it ends the update and clears any pending test-write
    /// flag.
    /// </summary>
    public bool evt_PAGE_WRITTEN () {
			
		if(firmware_remaining_pages > 0) {
			firmware_remaining_pages -= 1;
			address = address + 64;
			Prinodex.setNVMaddress(address);
			Prinodex.writeHalfPage(getNextPage());
			Prinodex.writeHalfPage(getNextPage());
			return true;
		}

		game.Debug("__DONE_WRITING_NVM__");
		firmware_updating = false;

		if(waiting_to_send_data) {
			waiting_to_send_data = false;
			game.Debug("__FINISHED_WRITING_SAMPLE_DATA__");
		}

		return true;
	}

	/// <summary>
	/// Two calls make one 64-byte page, because each call advances current_index by 32.
	/// </summary>
	public byte[] getNextPage() {
		
		List<byte> bytearray = new List<byte>();

		for (var i = 0; i < 32; i++)
		{
			bytearray.Add(0x00);

			bytearray[i] = firmware_data_padded[current_index];
			current_index++;
		}

		return bytearray.ToArray();
	}


	public bool evt_ROW_ERASED() {

		if(firmware_remaining_rows > 0) {
			firmware_remaining_rows -= 1;
			address = address + 64;
			Prinodex.eraseRow(address);
			return true;
		}

		firmware_erasing = false;
		game.Debug("___FINISHED_ERASING__");

		if(waiting_to_send_data) {

			game.Debug("__SENDING_TEST_DATA__");
			// Zeroing the page counter makes the PAGE_WRITTEN that follows this single block write
			// take the finishing branch.
			firmware_remaining_pages = 0;
			writeData(0x3FF00, new byte[] {0x34, 0x12, 0x00, 0x00, 0x78, 0x56, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00});


		}
		return true;
	}

	public bool evt_ROW_READ() {
		
		if(!game.checked_game_name) {
			game.checked_game_name = true;
			if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
				game.valid_game = true;
				return true;
			}

			// The check runs only once per game, and non-Linux hosts skip it. A 0xFF 0xFF marker
			// is zeroed and the row written back, so later checks take the 0x00 0x00 branch; any
			// other pair marks the game invalid.
			if((row_data[0] == 0xFF) && (row_data[1] == 0xFF)) {
				row_data[0] = 0;
				row_data[1] = 0;

				game.valid_game = true;

				writeData(0x1F80, row_data);
			
			} else if((row_data[0] == 0x00) && (row_data[1] == 0x00)) {

				game.valid_game = true;

			}  else {
				game.valid_game = false;
				game.Debug("INVALID GAME ATTEMPTING TO RUN");
				game.Debug("CONTACT SOLDANIX FOR RESOLUTION");
			}
		}

		return true;
	}

	/// <summary>
	/// Bank 0 reads the first image file and any other value reads the second. A missing file makes
	/// ReadAllBytes throw before firmware_size changes.
	/// </summary>
	public void load_firmware(byte bank) {

		string configDir = "";

		if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
			configDir = "/game/code/config/";
		} else {
			configDir = "C:/Users/devuser/Desktop/PINATAR/GameEngine/config/";
		}

		if(bank == 0) {

			firmware_data = System.IO.File.ReadAllBytes(configDir + "firmware_4000.bin");

		} else {

			firmware_data = System.IO.File.ReadAllBytes(configDir + "firmware_20000.bin");

		}

		firmware_size = firmware_data.Length;

	}


}
