/*
 * Holds a product ID, license ID and expiration date as strings, accepting each only when the
 * matching GarnovoLicenseUtil validator approves it. The setters and the constructor quietly
 * ignore rejected values instead of throwing, so an instance can end up with unset fields.
 * ToString checks all three again and throws if any fails; otherwise it joins them into one
 * string.
 */
using System;

namespace Garnovo.License.GarnovoLicenseLib
{
    /// <summary>
    /// ライセンス情報を扱います
    /// </summary>
    public class GarnovoLicenseInfo
    {
        private string _productId;
        private string _licenseId;
        private string _expirationDate;

        /// <summary>
        /// Hyper-V上で一意となる値。
        /// </summary>
        public string ProductId
        {
            get
            {
                return _productId;
            }
            set
            {
                // A rejected value is dropped without error, so the property keeps what it held
                // before, which may still be null.
                if (!GarnovoLicenseUtil.IsProductIDValid(value))
                {
                    return;
                }
                if (_productId == value)
                {
                    return;
                }

                _productId = value;
            }
        }

        /// <summary>
        /// ライセンスの一意な値
        /// </summary>
        public string LicenseId
        {
            get
            {
                return _licenseId;
            }
            set
            {
                if (!GarnovoLicenseUtil.IsLicenseIDValid(value))
                {
                    return;
                }

                if (_licenseId == value)
                {
                    return;
                }

                _licenseId = value;
            }
        }

        /// <summary>
        ///  有効期限
        /// </summary>
        public string ExpirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                if (!GarnovoLicenseUtil.IsExpirationDateValid(value))
                {
                    return;
                }

                if (_expirationDate == value)
                {
                    return;
                }

                _expirationDate = value;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="pid_"> ProductId</param>
        /// <param name="lid_"> LicenseID</param>
        /// <param name="expDate_"> ExpirationDate</param>
        public GarnovoLicenseInfo(String pid_, String lid_, String expDate_)
        {
            // All three arguments are checked before any is assigned, so one bad argument leaves
            // every field unset rather than a partial mix.
            if (!GarnovoLicenseUtil.IsProductIDValid(pid_) ||
                !GarnovoLicenseUtil.IsLicenseIDValid(lid_) ||
                !GarnovoLicenseUtil.IsExpirationDateValid(expDate_))
            {
                return;
            }

            ProductId = pid_;
            LicenseId = lid_;
            ExpirationDate = expDate_;
        }

        /// <summary>
        /// 表示処理
        /// </summary>
        public override string ToString()
        {
            // The backing fields are checked again because a rejected constructor call can leave
            // them unset, so this throws instead of returning a partial string.
            if (!GarnovoLicenseUtil.IsProductIDValid(this._productId) ||
                !GarnovoLicenseUtil.IsLicenseIDValid(this._licenseId) ||
                !GarnovoLicenseUtil.IsExpirationDateValid(this._expirationDate))
            {
                throw new InvalidOperationException("Some properties have an invalid value.");
            }

            // The parts are joined with no separator; for example "P1", "L1" and "X9" give
            // "P1L1X9", so splitting the result back needs the length of each part.
            string strProps
                    = _productId
                    + _licenseId
                    + _expirationDate;

            return strProps;
        }
    }
}
