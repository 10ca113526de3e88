-- Sample data of the gateway database (stand-in for a utility's real portals). Loaded after db/gateway.sql.
-- Portals 1-9, one per provider code; odd portals' customer system on the ORACLE family, even on SQLSERVER.

INSERT INTO PORTAL (PortalID, C_NAME, C_KEY) VALUES
  (1, 'CSI portal', 'CSI-TEST-KEY'), (2, 'PFP portal', 'PFP-TEST-KEY'), (3, 'CS portal', 'CS-TEST-KEY'),
  (4, 'PUS portal', 'PUS-TEST-KEY'), (5, 'TF portal', 'TF-TEST-KEY'), (6, 'VIM portal', 'VIM-TEST-KEY'),
  (7, 'FIS portal', 'FIS-TEST-KEY'), (8, 'HAM portal', 'HAM-TEST-KEY'), (9, 'HPG portal', 'HPG-TEST-KEY');

-- "portal<N>-password", "portal<N>-key1", "portal<N>-key2", encrypted with EncryptorKey "apg-sample-encryptor-key"
-- (AES-256-CBC, key SHA-256 of the key string, random IV prepended, base64).
INSERT INTO PORTALCREDENTIAL (PortalID, C_PASSWORD, C_KEY1, C_KEY2) VALUES
(1, 'ojqiPb8dmrTwQ6opoRH8ZXgO+EGP1qo2CCFymVFiC6L2lA+l+U/5hrx4qkGo343g', 'QMAnA4L4LfUvV7DKA2hfmKAnB3WYkYD2j57HqHsJv7c=', 'MaJF/UTyVuZcASqHljlL2pbChZwJWNg4+1dLWoMyVlc='),
(2, 'f/hXrom6hqFcE+Im4b1aoZw12fhlWFLkFZk7LeVwf7AcJdwlX1E/Hb2SQ154+4ya', 'PqItSOcVFyCD9f798HuR7c5eJBef0N1kh0bsxpRU2dY=', 'DsklzOpbybg8gkRWtY9RnNA1g+744Fq2+cQD+D7BScc='),
(3, 'RucDLnimxcXktWRx861duVlqkzGa1SQ5ocrmQGJJPQJonVHQTzDSRe9KU9UtGjXC', 'tycORGDlWe1Dkx8KDccW0AN/tG8STUXNOfZPfH31RAY=', 'NJlBHleReAehO9PqVBRyvzoIxxBzhXHd6d6am2gUC7A='),
(4, '0jnnlxfWHQ8cjlsM4YIEjypvI0IsCh4rCM6onebjanCXZdePZfj/4dNj27xxy/Yc', 'm8A9dppI5KJZ9CGJJH5FG0BdgC67W1kDnufNYRi/kZg=', 'SG1RCuWIc+tsoZ4pYHJQDUBpAiMEQH9Dqh0UzlpmHPE='),
(5, 'AmDWdl9q06jPN7KqnAwGCTKjpUDOSrLadWjiHXIjAf+IFVKCjUhhQvks1YGJM15j', 'fWa1E2TNehkVa+8PU+krjjx4J+tdc9v9om5JQaFS1rc=', '8bzvTwl21SoxnnCQyIfh4WjxXOQvlmCnZyXEUQ3tkYI='),
(6, 's1EpzOf/BNm4ZaY+XzUx5D0pyDUrwuzj/x8i5lnj3kM5CzndybSy4HkkjwHEmOcd', '6lNUmqB82xbtywcMJSlafsi9UUwmWVsrsND/IinMQ3g=', 'N9KMirbI2IKerGcaaottW6LrwXHWKfaHc03+NZcldvc='),
(7, 'WUk7r80s/ve8FTtQwOc3+2DE03ZiATTie88wRxU4+sI3dt+TEYR+Fui+krvBC7PU', 'MRBfBth/Z1gsU8SCYSVNdLFEqHi/qIiYYF70tvN46HQ=', '3u9OcHhvmXJZlfVc91lzhzDuFXKxqydvZBA4CYAsmeU='),
(8, 'STxXALdGezsnA5QqybbQ68SuZkeAjVnaeqKe6BVg63WLfcu4RYEyqpTHN8cBrxi4', '8rXgMHom1nhP8+AXb/Iw2f6S4+FI/7xPSM1m/16Ko48=', 'Esga3CwehbLTJ0wQkaqhQ18gEUKB11TK8MFvkWUUSAU='),
(9, 'SkEBBLZm8n8mhierSl6M229Uht8osfafBOPNqgF6y2qoYoOqawKVVZ1kMO7TNtkQ', 'tSgIQCptBMCEqhuCGHGuQZPyItRQ3eCWqtMBBCzoAGI=', '6E9/LlZ0B7EglhRly6xrT+Qz03a9Sw+F4ZwULe71Psw=');

INSERT INTO PAYMENTGATEWAYCONNECTION (PortalID, C_THIRDPARTY, C_URL1, C_URL2, C_URL3, C_URL4, C_URL5, C_ID1, C_ID2, C_ID3, C_ID4, I_ORGANIZATIONID) VALUES
  (1, 'CSI', NULL, NULL, NULL, NULL, NULL, 'CSI-CLIENT-KEY', 'csi-password', NULL, 'csi-user', 1001),
  -- PFP: Id1 partner, Id2 password, Id3 vendor, Id4 user
  (2, 'PFP', '127.0.0.1', NULL, NULL, NULL, NULL, 'PayPal', 'pfp-password', 'pfp-vendor', 'pfp-user', NULL),
  (3, 'CS', '127.0.0.1', NULL, NULL, NULL, NULL, 'cs-merchant', 'cs-transaction-key', NULL, NULL, NULL),
  -- PUS: Id1 client key, Id3 user, Id4 password
  (4, 'PUS', 'http://127.0.0.1:8088/processors/pus.ashx?op=payment', 'http://127.0.0.1:8088/processors/pus.ashx?op=profile',
     'http://127.0.0.1:8088/processors/pus.ashx?op=payment&type=CO', 'http://127.0.0.1:8088/processors/pus.ashx?op=payment&type=RE',
     NULL, 'PUS-CLIENT-KEY', NULL, 'pus-user', 'pus-password', NULL),
  (5, 'TF', NULL, NULL, NULL, NULL, NULL, 'tf-merchant', 'tf-password', NULL, NULL, NULL),
  (6, 'VIM', 'http://127.0.0.1:8088/processors/vim.ashx', NULL, NULL, NULL, NULL, 'vim-user', 'vim-pin', 'vim-merchant', NULL, NULL),
  -- FIS: Id1 merchant code, Id2 password, Id3 settle code
  (7, 'FIS', 'http://127.0.0.1:8088/processors/fis.ashx?op=sale', 'http://127.0.0.1:8088/processors/fis.ashx?op=check',
     'http://127.0.0.1:8088/processors/fis.ashx?op=recurring', NULL, 'http://127.0.0.1:8088/processors/fis.ashx?op=status',
     'FIS-MERCHANT', 'fis-password', 'FIS-SETTLE', NULL, NULL),
  (8, 'HAM', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
  (9, 'HPG', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);

INSERT INTO EXTERNALCONNECTION (PortalID, C_BACKENDTYPE, C_CONNECTIONSTRING, C_SCHEMA)
  SELECT p, CASE WHEN p % 2 = 1 THEN 'ORACLE' ELSE 'SQLSERVER' END,
    'Host=127.0.0.1;Port=5432;Database=apg;Username=apg;Password=apg', 'cis'
  FROM generate_series(1, 9) AS p;

-- Portal-wide payment codes for every portal; portal 1 (CSI) has its own codes for external source 02.
INSERT INTO PAY005 (PortalID, C_CARDTYPE, C_EXTSOURCE, C_PAYMENTCODE)
  SELECT p, c.cardtype, '', c.code
  FROM generate_series(1, 9) AS p,
    (VALUES ('VISA', 'CCV'), ('VIS', 'CCV'), ('MC', 'CCM'), ('AMEX', 'CCA'), ('DISC', 'CCD'), ('CHECK', 'ECK')) AS c(cardtype, code);
INSERT INTO PAY005 (PortalID, C_CARDTYPE, C_EXTSOURCE, C_PAYMENTCODE) VALUES
  (1, 'VISA', '02', 'WCV'), (1, 'MC', '02', 'WCM'), (1, 'CHECK', '02', 'WEK');

-- Response codes of each provider (English), on the portal that uses it.
INSERT INTO RESPONSECODE (C_THIRDPARTY, PortalID, C_LANG, C_CODE, C_DESCRIPTION) VALUES
  ('CSI', 1, 'EN', '0', 'Approved'), ('CSI', 1, 'EN', 'Y', 'Approved'), ('CSI', 1, 'EN', 'N', 'Declined'),
  ('CSI', 1, 'EN', 'E', 'Invalid card data'),
  ('PFP', 2, 'EN', '0', 'Approved'), ('PFP', 2, 'EN', '12', 'Declined'), ('PFP', 2, 'EN', '23', 'Invalid account number'),
  ('PFP', 2, 'EN', '24', 'Invalid expiration date'),
  ('CS', 3, 'EN', '100', 'Successful transaction'), ('CS', 3, 'EN', '202', 'Expired card'),
  ('CS', 3, 'EN', '203', 'General decline of the card'), ('CS', 3, 'EN', '231', 'Invalid account number'),
  ('PUS', 4, 'EN', 'ACCEPTED', 'Payment accepted'), ('PUS', 4, 'EN', 'DECLINED', 'Payment declined'),
  ('PUS', 4, 'EN', 'INVALID', 'Invalid payment data'),
  ('TF', 5, 'EN', '0', 'Approved'), ('TF', 5, 'EN', '5', 'Do not honor'),
  ('VIM', 6, 'EN', '0', 'Approval'), ('VIM', 6, 'EN', '1', 'Declined'), ('VIM', 6, 'EN', '4000', 'Invalid card number'),
  ('FIS', 7, 'EN', '1', 'Approved'), ('FIS', 7, 'EN', '2', 'Declined'), ('FIS', 7, 'EN', '3', 'Error'),
  ('HAM', 8, 'EN', '0', 'Approved'), ('HAM', 8, 'EN', '1', 'Declined'),
  ('HPG', 9, 'EN', '0', 'Approved'), ('HPG', 9, 'EN', '1', 'Declined');

-- The same PA defaults (tests' TestCrypto) for every portal and external source.
INSERT INTO PADEFAULT (PortalID, C_EXTSOURCE, SALT, ENCKEY, ITERATION, VECTOR)
  SELECT p, s, 'apg-sample-salt', 'apg-sample-key', 2, '@1B2c3D4e5F6g7H8'
  FROM generate_series(1, 9) AS p, (VALUES ('01'), ('02'), ('03')) AS e(s);

-- Card types; C_AUTHCARDTYPE is the Payflow code of the card (PFP's hosted-page return names cards by it).
INSERT INTO CARDTYPE (PortalID, C_EXTSOURCE, C_CARDTYPE, C_DESCRIPTION, C_AUTHCARDTYPE)
  SELECT p, '', c.cardtype, c.descr, c.auth
  FROM generate_series(1, 9) AS p,
    (VALUES ('VIS', 'Visa', '0'), ('MC', 'MasterCard', '1'), ('DISC', 'Discover', '2'), ('AMEX', 'American Express', '3')) AS c(cardtype, descr, auth);
INSERT INTO CARDTYPE (PortalID, C_EXTSOURCE, C_CARDTYPE, C_DESCRIPTION, C_AUTHCARDTYPE) VALUES
  (1, '02', 'VIS', 'Visa', '0'), (1, '02', 'MC', 'MasterCard', '1');

-- A few logged payments: S rows and their approved A rows (result code 0).
INSERT INTO PAY006 (PortalID, C_CUSTOMER, C_ACCOUNT, C_TYPE, T_DATETIME, C_CALLCODE, C_THIRDPARTY, C_CONTROLCODE, Y_AMOUNT, C_BROWSERINFO, I_PARENTTRANS, C_EXTREFERENCE, C_EXTSOURCE) VALUES
  (1, '100001', '01', 'S', '2026-01-15 10:00:00', 'TRC', 'CSI', '', 25.00, 'sample', -1, '', '01'),
  (1, '100001', '01', 'A', '2026-01-15 10:00:05', 'TRC', 'CSI', '0', 25.00, '[1] SAMPLE-REF-1', 1, 'SAMPLE-REF-1', '01'),
  (1, '100002', '01', 'S', '2026-02-10 09:30:00', 'TRQ', 'CSI', '', 80.50, 'sample', -1, '', '01'),
  (1, '100002', '01', 'A', '2026-02-10 09:30:04', 'TRQ', 'CSI', '0', 80.50, '[3] SAMPLE-REF-2', 3, 'SAMPLE-REF-2', '01'),
  (7, '100003', '02', 'S', '2025-12-01 14:00:00', 'TRC', 'FIS', '', 42.10, 'sample', -1, '', '01'),
  (7, '100003', '02', 'A', '2025-12-01 14:00:03', 'TRC', 'FIS', '0', 42.10, '[5] SAMPLE-REF-3', 5, 'SAMPLE-REF-3', '01');

-- Stored payment methods.
INSERT INTO PAYMENTHISTORY (PortalID, C_CUSTOMER, C_ACCOUNT, C_CCTOKEN, C_ECTOKEN, C_INFO, T_DATETIME) VALUES
  (1, '100001', '01', 'TOKEN-CC-1111', NULL, 'Visa ending 1111', '2026-01-15 10:00:05'),
  (4, '100002', '01', NULL, 'TOKEN-EC-6789', 'Checking ending 6789', '2026-02-10 09:30:04');

-- A stored bank account profile (FIS e-check by profile id).
INSERT INTO ECHECKPROFILE (I_PROFILEID, C_ACCOUNTNUMBER, C_ROUTINGNUMBER) VALUES (1, '000123456789', '011000015');
