/*
 * Progress report for a running upload: a message plus completed and total counts, all set once
 * through the constructor.
 */
namespace DalviLio.Archivio.MOP.OutlookAddin.Model {
	public struct UploadStatusCallback {
		public UploadStatusCallback(string message, int itemsCompleted, int itemsTotal) : this() {
			Message = message;
			ItemsCompleted = itemsCompleted;
			ItemsTotal = itemsTotal;
		}

		public string Message { get; private set; }

		public double Progress {
			get {
				// Fraction done as a double, e.g. 3 of 12 gives 0.25; with ItemsTotal 0 the double
				// division gives NaN or infinity instead of throwing.
				return ItemsCompleted / (double) ItemsTotal;
			}
		}

		public int ItemsCompleted { get; private set; }
		public int ItemsTotal { get; private set; }
	}
}
